/*
 * Base for local, non-multiplayer Oort models pinned to a radar hex, whose location is the hex
 * centre. Two anchored models are equal when they share both the hex id and the entity type.
 */
using System;
using AstroLords.Domain.OortCloud;
namespace AstroLords.OortCloud
{
    public abstract class OortRadarAnchoredModel : OortEntityModel
    {
        private RadarModel.Hex _anchor;
        public OortRadarAnchoredModel(OortEntityType type, RadarModel.Hex anchor) : base(type)
        {
            _anchor = anchor;
        }

        public RadarModel.Hex Anchor
        {
            get
            {
                return _anchor;
            }
        }

        public override Base.IReadonlyOortLocationModel Coo
        {
            get
            {
                // Computed again from the anchor on each read; no location is cached.
                return _anchor.CalcCenterCoo();
            }
        }

        public override bool IsMultiplayerContent
        {
            get
            {
                return false;
            }
        }

        public override bool Equals(object obj)
        {
            var otherModel = obj as OortRadarAnchoredModel;
            if (otherModel == null)
            {
                return false;
            }
            return otherModel._anchor.Id == _anchor.Id && otherModel.Type == Type;
        }
    }
}
