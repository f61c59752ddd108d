/*
 * Requests the creation of an AI at a map location. It sends latitude and longitude as floats
 * under "lat" and "lng" and the tritium amount under "tritium".
 */
using AstroLords.Common;
using AstroLords.Domain.Base;
using Astrolords.Datatypes;

namespace AstroLords.Commands.OortCloud
{
    public class CreateAICommand : TimeoutCommand
    {
        public readonly BaseLocationInfo location;
        private int _trit;

        public CreateAICommand(BaseLocationInfo location, int trit) : base((int) ServerCommand.CreateAI)
        {
            _trit = trit;
            this.location = location;
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetFloat("lat", location.latitude);
            data.SetFloat("lng", location.longitude);
            data.SetInt("tritium", _trit);

            base.DoPrepareRequest(data);
        }
    }
}
