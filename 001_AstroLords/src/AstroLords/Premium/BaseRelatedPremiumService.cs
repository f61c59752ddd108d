/*
 * Ties a durable premium service to one base. The base id is read before the durable fields, and
 * the service reports itself as not global.
 */
using AstroLords.Domain.Premium;
using Astrolords.Domain.Struct;
using AstroLords.Premium.Controller;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Premium
{
    public class BaseRelatedPremiumService : DurablePremiumService
    {
        public BaseRelatedPremiumService(Astrolords.Datatypes.CommandData data)
            : base(null)
        {
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        public int BaseId { get; private set; } // id базы, на которой действует данная услуга

        public override void ApplyCommandData(Astrolords.Datatypes.CommandData data)
        {
            // The field is set before calling base, whose chain ends by notifying observers, so
            // they already see the base id.
            BaseId = data.GetInt("baseId");
            base.ApplyCommandData(data);
        }

        public override bool IsGlobal { get { return false; } }

    }
}
