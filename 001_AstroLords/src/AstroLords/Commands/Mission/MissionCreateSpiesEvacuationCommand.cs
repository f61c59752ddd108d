/*
 * Requests the evacuation of spies from another player's base and returns a response typed to this
 * command. The base is described by a "source" block holding player name, base id and player type.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using Payments.Exceptions;

namespace AstroLords.Commands.Mission
{
    /// <summary>
    /// Wraps the same inner data block as MissionCreateResponse. responseEvacuationCommand is null
    /// when the command is of another type.
    /// </summary>
    public sealed class MissionCreateSpiesEvacuationResponse : MissionCreateResponse
    {
        public MissionCreateSpiesEvacuationResponse(Command command, CommandData data)
            : base(command, data)
        {
        }

        public MissionCreateSpiesEvacuationCommand responseEvacuationCommand
        {
            get { return command as MissionCreateSpiesEvacuationCommand; }
        }
    }

    public sealed class MissionCreateSpiesEvacuationCommand : MissionCreateCommand, IChangedResourcesCommand, IChangedResourcesOnBaseCommand
    {
        public readonly string username;
        public readonly PlayerType playerType;

        public MissionCreateSpiesEvacuationCommand(string username, PlayerType playerType, long baseId, bool accelerated)
            : base(baseId, accelerated, ServerCommand.MissionCreateSpiesEvacuation)
        {
            this.playerType = playerType;
            this.username = username;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            // The source block uses the key "playerName", where the destination blocks of other
            // mission requests use "username".
            var o = new CommandData();
            o.SetString("playerName", username);
            o.SetLong("baseId", baseId);
            o.SetInt("playerType", (int)playerType);

            data.SetCommandData("source", o);
            // The base call writes "accelerated" again with the same value.
            data.SetBool("accelerated", accelerated);
            base.DoPrepareRequest(data);
        }

        protected override Services.Response DoProcessResponse(CommandData data)
        {
            // The base call fills missionId first; the evacuation response then wraps the inner
            // data block, as the base's response does.
            base.DoProcessResponse(data);
            return new MissionCreateSpiesEvacuationResponse(this, data.GetCommandData("data"));
        }
    }
}
