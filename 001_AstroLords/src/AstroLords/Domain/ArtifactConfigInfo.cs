/*
 * Each constructed artifact config adds itself to the static Instances list. Init must run first,
 * because Add on a null list throws, and calling Init again drops every instance registered so
 * far.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
// ReSharper disable once CheckNamespace
namespace AstroLords.Domain {
    public class ArtifactConfigInfo : EnhancementConfigInfo {
        public static List<ArtifactConfigInfo> Instances;

        public ArtifactConfigInfo(CommandData data) : base(data) {
            Instances.Add(this);
        }
        
        public static void Init() {
            Instances = new List<ArtifactConfigInfo>();
        }
    }
}
