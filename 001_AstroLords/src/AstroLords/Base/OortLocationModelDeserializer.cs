/*
 * Reads lng and lat from server data into a clamped OortLocationModel, the same way
 * DeserializeLocation does.
 */
using Astrolords.Datatypes;

namespace AstroLords.Base {
    static class OortLocationModelDeserializer {
        public static OortLocationModel Create(CommandData data) {
            float lng = data.GetFloat("lng");
            float lat = data.GetFloat("lat");
            return new OortLocationModel(lng, lat);
        }
    }
}
