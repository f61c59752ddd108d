/*
 * Turns an internal mail notification into an event. It reads the nested "data" record, forces the
 * MAIL type and USER player type, and uses the letter date as the event time. Theme and text are
 * localized, and a short preview message is built for display.
 */
using AstroLords.Diplomacy;
using AstroLords.Domain.Diplomacy;
using AstroLords.InternalMail;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Events
{
    public class MailEventInfo : BaseEventInfo
    {
        public const string NOTIFICATION_FORMAT = "MAIL_NOTIFICATION_FORMAT";

        public readonly string Theme;
        public readonly string Text;
        public readonly long Date;
        public readonly string Message;
        public readonly string MailId;

        public MailEventInfo(CommandData commandData) : base(commandData.GetCommandData("data"))
        {
            CommandData eventData = commandData.GetCommandData("data");
            type = EventsType.MAIL;
            playerType = PlayerType.USER;
            Theme = eventData.GetString("theme");
            var text = eventData.GetString("text");
            // Newlines become spaces before localization and truncation, so the preview stays on
            // one line.
            Text = text.Replace("\n", " ");
            Date = eventData.GetLong("date");
            time = Date;
            MailId = eventData.GetString("letterId");


            // Uses the username set by the base constructor from the same nested record.
            Theme = MailLetterView.LocalizeIfNeeded(username, Theme);
            Text = MailLetterView.LocalizeIfNeeded(username, Text);

            // Keeps at most 12 characters, so a 20-character text gives its first 12 characters
            // and a 5-character text is used as is.
            var shortText = Text.Length > 12 ? Text.Substring(0, 12) : Text;
            Message = string.Format(AstroLordsLocalization.getValue(NOTIFICATION_FORMAT), username, shortText);
        }
    }
}
