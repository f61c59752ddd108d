/*
 * Extends the premium service info with a base id read from the command data. Its key joins the
 * base key and that id, so base key K with base 7 gives "K_7".
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Premium;

namespace AstroLords.Domain.Premium
{
    public class LocalPremiumServiceInfo : PremiumServiceInfo
    {
        public readonly int baseId;

        public LocalPremiumServiceInfo(CommandData data) : base(data)
        {
            baseId = data.GetInt("baseId");
        }

        public override string key
        {
            get
            {
                return string.Format("{0}_{1}", base.key, baseId);
            }
        }
    }
}
