/*
 * Sets or removes minibots on a captain's ship at a base, choosing the server command by the sign
 * of the quantity.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Commands.Hangar
{
    public sealed class SetShipMinibotsCommand : TimeoutCommand
    {
        public readonly long _captainId;
        public readonly long _baseId;
        public readonly int quantity;

        public SetShipMinibotsCommand(long captainId, long baseId, int quantity)
        {
            // Example: quantity 5 sends HangarSetMinibots with 5, and quantity -3 sends
            // HangarUnSetMinibots with 3; zero counts as a set.
            _commandId = quantity >= 0 ? (int) ServerCommand.HangarSetMinibots : (int) ServerCommand.HangarUnSetMinibots;
            _captainId = captainId;
            _baseId = baseId;
            this.quantity = System.Math.Abs(quantity);
        }

        protected override void DoPrepareRequest(CommandData data) {
            AppUtils.setIdByCommandData(data, "lordId", _captainId.ToString());
            data.SetInt("quantity", quantity);
            data.SetLong("baseId", _baseId);
        }
    }
}
