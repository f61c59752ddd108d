/*
 * Ties a durable premium service to one general, using the lord id from the command data. The
 * service reports itself as not global.
 */
using AstroLords.Domain.Premium;
using Astrolords.Domain.Struct;
using AstroLords.Premium.Controller;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Premium
{
    public class LordRelatedPremiumService : DurablePremiumService
    {
        public LordRelatedPremiumService(Astrolords.Datatypes.CommandData data)
            : base(null)
        {
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        public int LordId { get; private set; } // id генерала, на котором действует данная услуга

        public override void ApplyCommandData(Astrolords.Datatypes.CommandData data)
        {
            // The field is set before calling base, whose chain ends by notifying observers, so
            // they already see the lord id.
            LordId = data.GetInt("lordId");
            base.ApplyCommandData(data);
        }

        public override bool IsGlobal { get { return false; } }

    }
}
