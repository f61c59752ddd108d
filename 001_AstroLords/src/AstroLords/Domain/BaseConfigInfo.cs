/*
 * Root of the config types. It requires a key. The data-based and JSON-based subclasses default
 * that key to the runtime type name, so each subclass has one key unless it overrides the
 * property. Their constructors accept data but ignore it here.
 */
using Astrolords.Datatypes;
using AstroLords.Configs;

namespace AstroLords.Domain {
    public abstract class BaseConfigInfo {
        public abstract object key { get; }

        public BaseConfigInfo() {
        }

        public BaseConfigInfo(CommandData data) : this() {
        }
    }

    public class BaseDataConfigInfo : BaseConfigInfo {
        protected BaseDataConfigInfo() {
        }
        public BaseDataConfigInfo(CommandData data) : this() {
        }
        public override object key {
            get {
                return GetType().Name;
            }
        }
    }

    public class BaseJsonConfigInfo : BaseConfigInfo {
        protected BaseJsonConfigInfo() {
        }
        public BaseJsonConfigInfo(ConfigAssetStruct assetStruct, string jsonData) : this() {
        }
        public override object key {
            get { return GetType().Name; }
        }
    }
}
