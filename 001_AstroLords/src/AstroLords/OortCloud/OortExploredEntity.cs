/*
 * Represents an explored radar object of a fragment or boss kind, anchored to a radar hex.
 * Deserializing reads only the "type" field. The constructor asserts that the type is asteroid,
 * ship or special fragments, or the tritium boss.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;

namespace AstroLords.OortCloud
{
    public class OortExploredEntity : OortRadarAnchoredModel 
        , ListUtils.IUpdatableListItem
    {
        public OortExploredEntity(OortEntityType type, RadarModel.Hex anchor) : base(type, anchor)
        {
            AppUtils.Assert(type == OortEntityType.ASTEROID_FRAGMENTS || type == OortEntityType.SHIP_FRAGMENTS || type == OortEntityType.SPECIAL_FRAGMENTS || type == OortEntityType.TRITIUM_BOSS, "Explored entity cant be of type " + type);
        }

        public static OortExploredEntity DeserializeExplored(CommandData data, RadarModel.Hex anchor)
        {
            // The type is read again here because OortEntityModel.Deserialize passes on only the
            // data and the hex.
            var type = EnumUtils.parse<OortEntityType>(data.GetInt("type"));
            return new OortExploredEntity(type, anchor);
        }

        public override string ToString()
        {
            return string.Format("[OortExploredEntity] type={0}", Type);
        }

        public override void UpdateFrom(ListUtils.IUpdatableListItem updatedItem)
        {
            UnityEngine.Debug.LogError("not implementeds");
        }
    }
}
