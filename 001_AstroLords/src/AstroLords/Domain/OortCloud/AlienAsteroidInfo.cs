/*
 * Wraps a diplomacy base record as an alien asteroid on the Oort map. The constructor takes
 * location and name straight from the record passed in. name and title read through the baseInfo
 * getter instead. On each read that getter rebinds the record to the user relation held by
 * DiplomacyService, forces the relation to AI and alien, and swaps in the entry the relation
 * returns for the record's id. DiplomacyBase skips that refresh and returns whichever record is
 * currently held.
 */
using AstroLords.Domain.Diplomacy;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Services;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    public class AlienAsteroidInfo : DynamicSectorEntity
    {
        private DiplomacyBaseInfo _baseInfo;

        public AlienAsteroidInfo(DiplomacyBaseInfo baseInfo) : base(baseInfo.ShownLocationInfo, baseInfo.name, OortEntityType.ALIEN_ASTEROID)
        {
            _baseInfo = baseInfo;
        }

        /// <summary>
        /// Returns the held record without the refresh done by baseInfo, so it is the constructor's
        /// record until baseInfo has been read at least once.
        /// </summary>
        public override DiplomacyBaseInfo DiplomacyBase
        {
            get { return _baseInfo; }
        }

        public override StarMapEntity starMapType
        {
            get { return StarMapEntity.ALIEN_ASTEROID; }
        }

        public override string name
        {
            get
            {
                return baseInfo.name;
            }
        }

        public override string title
        {
            get
            {
                string title = baseInfo.name;
                return title;
            }
        }

        public override string iconName
        {
            get
            {
                return AstroLordsLocalization.getImageFormat("{0}_PICTURE", starMapType);
            }
        }

        public override PlayerType playerType
        {
            get { return PlayerType.ALIEN; }
        }

        /// <summary>
        /// Each read does the refresh in this order. The relation is replaced first, then its kind
        /// and player type are forced. The record is added to it only if its id is missing. Finally
        /// the held record becomes whatever the relation returns for that id, so later reads see
        /// the relation's entry. A null record is returned as is, with no lookup.
        /// </summary>
        public DiplomacyBaseInfo baseInfo
        {
            get
            {
                if (_baseInfo == null)
                {
                    return _baseInfo;
                }
                applyAlienBaseByName();
                _baseInfo.relationship.relationship = DiplomacyRelationship.AI;
                _baseInfo.relationship.playerType = PlayerType.ALIEN;
                if (!_baseInfo.relationship.isExistBase(_baseInfo.id))
                {
                    _baseInfo.relationship.ApplyBase(_baseInfo);
                }
                _baseInfo = _baseInfo.relationship.baseById(_baseInfo.id);
                return _baseInfo;
            }
        }

        private void applyAlienBaseByName()
        {
            // Looks up the user-type relation for the record's current user name. When none
            // exists, the record keeps its old relation and its spy count is set to zero.
            DiplomacyRelationInfo relationInfo = BaseService<DiplomacyService>.instance.getRelation(_baseInfo.relationship.userName, PlayerType.USER);
            if (relationInfo == null)
            {
                _baseInfo.setSpies(0);
                return;
            }

            _baseInfo.relationship = relationInfo;
        }

        public override string description
        {
            get
            {
                // The base chain yields a localized text built from name, and that text becomes
                // the argument of this second key format.
                return AstroLordsLocalization.getFormat("OortObjects_{0}_DESCRIPTION", base.description);
            }
        }
    }
}
