/*
 * Adds a pilot count to a base-bound premium service. The count is read from the command data
 * along with the other fields, and setting it through the controller interface notifies observers.
 */
using AstroLords.Domain;
using Astrolords.Domain.Struct;
using AstroLords.Domain.Premium;
using AstroLords.Premium.Controller;
using AstroLords.Quests;

namespace AstroLords.Premium
{
    public class AutoexplorationModel : BaseRelatedPremiumService,IAutoexplorationControllable
    {
        public AutoexplorationModel(Astrolords.Datatypes.CommandData data)
            : base(null)
        {
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        void IAutoexplorationControllable.SetPilots(int pilots)
        {
            Pilots = pilots;
            NotifyObservers();
        }

        public int Pilots { get; private set; } // кол-во пилотов, которые нужно отправлять

        public override void ApplyCommandData(Astrolords.Datatypes.CommandData data)
        {
            Pilots = data.GetInt("pilots");
            base.ApplyCommandData(data);
        }
    }
}
