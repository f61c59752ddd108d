/*
 * Adds a spy count to a base-bound premium service. The count is read from the command data along
 * with the other fields, and setting it through the controller interface notifies observers.
 */
using AstroLords.Domain.Premium;
using Astrolords.Domain.Struct;
using AstroLords.Premium.Controller;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Premium
{
    public class AutoespionageModel : BaseRelatedPremiumService,IAutoespionageControllable
    {
        public AutoespionageModel(Astrolords.Datatypes.CommandData data)
            : base(null)
        {
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        void IAutoespionageControllable.SetSpies(int spies)
        {
            Spies = spies;
            NotifyObservers();
        }

        public int Spies { get; private set; } // кол-во шпионов влиятельности, которые нужно отправлять

        public override void ApplyCommandData(Astrolords.Datatypes.CommandData data)
        {
            Spies = data.GetInt("spies");
            base.ApplyCommandData(data);
        }
    }
}
