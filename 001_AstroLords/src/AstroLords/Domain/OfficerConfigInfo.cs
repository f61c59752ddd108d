/*
 * Enhancement config that adds every constructed instance to a static list. Init must run first to
 * create or reset that list, otherwise the constructor throws NullReferenceException.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
	public class OfficerConfigInfo : TimeEnhancementConfigInfo
    {
		public static List<OfficerConfigInfo> Instances;

        public OfficerConfigInfo(CommandData data)
            : base(data)
        {
            Instances.Add(this);
        }

        public static void Init()
        {
            Instances = new List<OfficerConfigInfo>();
        }
    }
}
