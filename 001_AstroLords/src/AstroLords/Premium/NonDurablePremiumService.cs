/*
 * Premium service with no extra state. The override only forwards to the base, and the constructor
 * passes null upward so the command data is applied once.
 */
using AstroLords.Domain.Premium;
using Astrolords.Domain.Struct;
using AstroLords.Premium.Controller;
using AstroLords.Quests;
using UnityEngine;

namespace AstroLords.Premium
{
    public class NonDurablePremiumService : PremiumService,INonDurablePremiumServiceControllable
    {
        public NonDurablePremiumService(Astrolords.Datatypes.CommandData data)
            : base(null)
        {
            if (data == null)
            {
                return;
            }
            ApplyCommandData(data);
        }

        public override void ApplyCommandData(Astrolords.Datatypes.CommandData data)
        {
            base.ApplyCommandData(data);
        }
    }
}
