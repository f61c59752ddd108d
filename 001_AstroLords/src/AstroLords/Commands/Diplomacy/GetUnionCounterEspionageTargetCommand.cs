/*
 * Requests the counter-espionage target base for a user and parses the optional data object of the
 * reply into targetActivity.
 */
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Domain.Espionage;
using AstroLords.Services;

namespace AstroLords.Commands.Diplomacy
{
    public class GetUnionCounterEspionageTargetCommand : TimeoutCommand
    {
        /// <summary>
        /// Stays null when the reply has no data key, so callers must check it before use.
        /// </summary>
        public EspionageActivityInfo targetActivity;
        public readonly string userName;
        public readonly long baseId;

        public GetUnionCounterEspionageTargetCommand(string userName, long baseId) : base((int) ServerCommand.DiplomacyGetUnionCounterEspionageTargetBase)
        {
            this.baseId = baseId;
            this.userName = userName;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            // The base id and the username are nested under the destination key.
            var destination = new CommandData();
            destination.SetLong("baseId", baseId);
            destination.SetString("username", userName);
            data.SetCommandData("destination", destination);
        }

        protected override Response DoProcessResponse(CommandData data)
        {
            if (data.ContainsKey("data"))
            {
                targetActivity = new EspionageActivityInfo(data.GetCommandData("data"));
            }
            return base.DoProcessResponse(data);
        }
    }
}
