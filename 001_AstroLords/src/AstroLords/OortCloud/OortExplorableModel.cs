/*
 * Represents an undefined, not yet explored radar object whose only data is the radar hex it is
 * anchored to. Deserializing ignores the command data and builds the model from that hex alone.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortExplorableModel : OortRadarAnchoredModel
        , ListUtils.IUpdatableListItem
    {
        public OortExplorableModel(RadarModel.Hex anchor) : base(OortEntityType.UNDEFINED_OBJECT, anchor)
        {
        }

        public static OortExplorableModel DeserializeExplorable(CommandData data, RadarModel.Hex anchor)
        {
            return new OortExplorableModel(anchor);
        }

        public override string ToString()
        {
            return string.Format("[OortExplorableModel]");
        }

        public override void UpdateFrom(ListUtils.IUpdatableListItem updatedItem)
        {
            UnityEngine.Debug.LogError("not implementeds");
        }
    }
}
