/*
 * Decides whether an asteroid is visible in the Oort view and draws a heading arrow for asteroids
 * that are moving. UpdateFiltering sets NotFiltered from the science service's own-nube flag, the
 * owner's diplomacy relation and the user's Oort settings. UpdateShownLod reads NotFiltered, so
 * filtering should be refreshed before a LOD update for the arrow to match. The arrow sits on the
 * entity itself, or in the Radar distance state just outside the centre of the radar hex holding
 * the asteroid, and is turned by the movement bearing. Location is derived from the transform
 * instead of the model while isOwnNube is set.
 */
using System;
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortAsteroidView : OortEntityView
    {
        [SerializeField] private GameObject _arrowPrefab;
        private GameObject _arrowParent;

        public override void UpdateFiltering()
        {
            var asteroid = AsteroidModel;
            // Starts hidden, so a non-alien owner with no relation, or a relationship the switch
            // does not list, leaves the asteroid filtered out.
            NotFiltered = false;

            // Own-nube mode shows every asteroid and also skips the starbase-off rule, which lives
            // only in the else branch.
            if (BaseService<ScienceService>.instance.isOwnNube)
            {
                NotFiltered = true;
            }
            else
            {
                var diplomacyInfo = BaseService<DiplomacyService>.instance.getRelation(asteroid.OwnerName, PlayerType.ANY);

                // The alien check comes before the relation check, so an alien owner follows
                // OortShowAI even when a relation exists.
                if (DiplomacyService.GetPlayerTypeFromName(asteroid.OwnerName) == PlayerType.ALIEN)
                {
                    NotFiltered = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAI);
                }
                else if (diplomacyInfo != null)
                {
                    // An aggression relation is tested by type before the relationship value, so
                    // it takes precedence over whatever that value is.
                    if (diplomacyInfo is AgressionInfo)
                    {
                        NotFiltered = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAgressions);
                    }
                    else
                    {
                        switch (diplomacyInfo.relationship)
                        {
                            case DiplomacyRelationship.AI:
                                NotFiltered = true;
                                break;
                            case DiplomacyRelationship.ENEMY:
                                NotFiltered = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowEnemies);
                                break;
                            case DiplomacyRelationship.NEUTRAL:
                                // Neutral asteroids are shown only in the Inspection or Radar
                                // states, never in the whole-cloud Oort state.
                                NotFiltered = OortView2.Instance.DistanceState != OortCameraController.DistanceState.Oort;
                                break;
                            case DiplomacyRelationship.OWN:
                                NotFiltered = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowOwn);
                                break;
                            case DiplomacyRelationship.TRADE_STATION:
                                NotFiltered = false;
                                break;
                            case DiplomacyRelationship.UNION:
                                NotFiltered = SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowAllies);
                                break;
                        }
                    }
                }

                // Runs after the relation outcome. Another player's asteroid whose starbase exists
                // but is disabled is hidden unless OortShowStarbaseOff is on. The current player's
                // own asteroids are exempt.
                if (asteroid.OwnerName != PlayerModel.CurrPlayerName &&
                    asteroid.BaseModel.starBase != null &&
                    !asteroid.BaseModel.starBase.enabled &&
                    !SettingsController.GetSetting(SettingsController.SettingsEnum.OortShowStarbaseOff))
                {
                    NotFiltered = false;
                }
            }
        }

        public override void UpdateShownLod(int lodInd)
        {
            // The base call returns early when the index is unchanged, but the arrow logic below
            // still runs on every call.
            base.UpdateShownLod(lodInd);
            // The arrow is created once, lazily, and parented at the local origin so it moves with
            // this view.
            if (_arrowParent == null)
            {
                _arrowParent = Instantiate(_arrowPrefab) as GameObject;
                _arrowParent.transform.parent = transform;
                _arrowParent.transform.localPosition = Vector3.zero;
            }

            // An arrow is drawn only for a visible asteroid whose movement type is NORMAL.
            if (!NotFiltered
                || AsteroidModel == null
                || AsteroidModel.BaseModel == null
                || AsteroidModel.BaseModel.movementStorage == null
                || AsteroidModel.BaseModel.movementStorage.type != MovementType.NORMAL)
            {
                _arrowParent.SetActive(false);
                return;
            }

            RadarModel.Hex hex = null;
            // In the Radar state the asteroid must sit in a hex of the shown base's radar, because
            // the arrow is drawn at that hex.
            if (OortView2.Instance.DistanceState == OortCameraController.DistanceState.Radar)
            {
                hex = BaseView2.ShownBase.Starbase.RadarContents.GetHexContainingItem(Model);
                if (hex == null)
                {
                    _arrowParent.SetActive(false);
                    return;
                }
            }

            if (AsteroidModel.BaseModel.movementStorage == null || AsteroidModel.BaseModel.movementStorage.type == MovementType.NORMAL)
            {
                _arrowParent.SetActive(true);
                // Mathf.Lerp clamps its factor to 0..1, so speed 0 gives 0.5, speed 5 gives 1.0
                // and speed 10 or more gives 1.5. Only z is scaled, which stretches the arrow
                // along its forward axis.
                var scale = Mathf.Lerp(0.5f, 1.5f, AsteroidModel.BaseModel.movementStorage.speed / 10);
                _arrowParent.transform.localScale = new Vector3(1, 1, scale);

                Vector3 viewPos;
                if (OortView2.Instance.DistanceState == OortCameraController.DistanceState.Radar)
                {
                    viewPos = OortView2.Instance.GetRadarHexCenter(hex.Index);
                    float dist = (float)viewPos.magnitude;
                    // Pushes the point 0.08 units further out along its radius. For example, a hex
                    // centre at distance 15 is scaled by 15.08/15.
                    viewPos *= (dist + 0.08f) / dist;
                }
                else
                {
                    viewPos = transform.position;
                }

                // A NaN x component means the position is unusable, so the arrow is hidden rather
                // than placed.
                if (float.IsNaN(viewPos.x))
                {
                    _arrowParent.SetActive(false);
                    return;
                }

                _arrowParent.transform.position = viewPos;

                // For a point p, p × (up × p) equals up·|p|² − p(p·up), which is the part of up
                // tangent to the sphere at p. The result points along the surface toward the up
                // pole.
                var dir = Vector3.Cross(viewPos, Vector3.Cross(Vector3.up, viewPos));

                // Turns that northward tangent around the radial axis by the bearing in degrees,
                // so bearing 0 points toward the up pole.
                dir = Quaternion.AngleAxis(AsteroidModel.BaseModel.movementStorage.bearing, viewPos) * dir;
                // Using the entity position as world-up keeps the arrow's up pointing outward from
                // the origin while it faces along the heading.
                _arrowParent.transform.LookAt(viewPos + dir, transform.position);
            }
            else
            {
                _arrowParent.SetActive(false);
            }
        }

        public override IReadonlyOortLocationModel Location
        {
            // In own-nube mode the location comes from where the view currently is, matching
            // UpdatePos, which then leaves the real position untouched.
            get { return BaseService<ScienceService>.instance.isOwnNube ? GeometryUtils.GetOortLocationByPoint(transform.position) : base.Location; }
        }
    }
}
