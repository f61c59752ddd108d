/*
 * Builds one nebula's settings from a config node: its size in kilometres, model name, a lifetime
 * range from the required "lifeTimeInterval" child, and an optional map of container settings
 * keyed by entity type. Each container entry is handed to NebulaContainer, and OortCloudConfig
 * creates one of these for each key under its "nebulas" node.
 */
namespace AstroLords.Configs
{
    using Astrolords.Datatypes;
    using AstroLords.Domain.OortCloud;
    using System.Collections.Generic;

    public class NebulaConfigInfo
    {
        public readonly string type;
        public readonly int widthInKm;
        public readonly int heightInKm;
        public readonly string modelName;
        public readonly Dictionary<OortEntityType, NebulaContainer> containers;
        public readonly int priority;
        public readonly long MinLifeTime;
        public readonly long MaxLifeTime;

        public NebulaConfigInfo(CommandData data)
        {
            this.type = data.GetString("type");
            this.widthInKm = data.GetInt("widthInKm");
            this.heightInKm = data.GetInt("heightInKm");
            this.modelName = data.GetString("modelName");
            this.containers = new Dictionary<OortEntityType, NebulaContainer>();
            CommandData commandData = data.GetCommandData("lifeTimeInterval");
            this.MinLifeTime = commandData.GetLong("min");
            this.MaxLifeTime = commandData.GetLong("max");
            // Without a "containers" node the dictionary stays empty rather than null, so callers
            // can enumerate it directly.
            if (data.ContainsKey("containers"))
            {
                // The parameter is reused for the containers node; nothing after this point reads
                // the outer node.
                data = data.GetCommandData("containers");
                foreach (string str in data.GetKeys())
                {
                    // Each key string is parsed as an OortEntityType name and becomes the
                    // dictionary key for that container.
                    this.containers.Add(EnumUtils.parse<OortEntityType>(str), new NebulaContainer(data.GetCommandData(str)));
                }
            }
        }
    }
}
