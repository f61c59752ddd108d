/*
 * Pirate-raid variant that also sends the interacting user's name, using the fake-raid server
 * command unless another one is passed. Its mission type and costs are those of the pirate raid.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands.Mission
{
    public class MissionCreatePirateRaidFake : MissionCreatePirateRaid
    {
        private readonly string _userName;

        public MissionCreatePirateRaidFake(long baseId, int spies, bool accelerated, string userName,ServerCommand command = ServerCommand.MissionCreatePirateRaidFake)
            : base(baseId, spies, accelerated, command)
        {
            _userName = userName;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetString("interactingUserName", _userName);
            base.DoPrepareRequest(data);
        }
    }
}
