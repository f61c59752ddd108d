/*
 * Holds the display settings of one nebula container, reading its title, model name and float
 * model scale from three required keys of its config node.
 */
namespace AstroLords.Configs
{
    using Astrolords.Datatypes;

    public class NebulaContainer
    {
        public readonly string title;
        public readonly string model;
        public readonly string assetBundleName;
        public readonly float modelScale;

        public NebulaContainer(CommandData data)
        {
            this.title = data.GetString("title");
            this.model = data.GetString("model");
            this.modelScale = data.GetFloat("modelScale");
            this.assetBundleName = string.Empty;
        }
    }
}
