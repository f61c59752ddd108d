/*
 * Parses a server notice that mail letters were removed automatically. It reads the letter ids and
 * the optional source and target mailbox types from the nested "data" object.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public sealed class MailAutoRemoveNotification : Notification
    {
        public readonly List<string> letterId;

        public readonly MailBoxType from;

        public readonly MailBoxType to;

        public MailAutoRemoveNotification(CommandData commandData) : base(commandData)
        {
            CommandData baseData = commandData.GetCommandData("data");

            letterId = ArrayUtils.convertArrayListToList<string>(baseData.GetArray("letters"));
            // The "to" and "from" keys are optional; when one is absent, that field keeps the
            // enum's default value.
            if (baseData.ContainsKey("to"))
            {
                to = EnumUtils.parse<MailBoxType>(baseData.GetInt("to"));
            }
            if (baseData.ContainsKey("from"))
            {
                from = EnumUtils.parse<MailBoxType>(baseData.GetInt("from"));
            }
        }
    }
}
