/*
 * Shows an icon for an asteroid owner's diplomatic relation and a highlight when its entity is
 * selected. Show stores the model, switches on at most one icon, refreshes the highlight and
 * subscribes to OortView2.SelectedObjectObservable. Each later notification refreshes only the
 * highlight, and disabling unsubscribes.
 */
using AstroLords.Domain.Diplomacy;
using AstroLords.Observers;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.OortCloud
{
    public class OortEntityGlowView : MonoBehaviour, IObserver
    {
        [SerializeField]
        private GameObject _allyIco;
        [SerializeField]
        private GameObject _neutralIco;
        [SerializeField]
        private GameObject _enemyIco;
        [SerializeField]
        private GameObject _alienIco;
        [SerializeField]
        private GameObject _ownIco;

        [SerializeField]
        private GameObject _selectionParent;

        private OortEntityModel _model;

        void IObserver.UpdateData(IObservable data)
        {
            UpdateSelection();
        }

        public void Show(OortEntityModel model)
        {
            _model = model;
            var asteroidModel = model as OortAsteroidModel;
            // Icons are set only for asteroids, and only when the ally icon is assigned, which is
            // taken to mean the icon set is present.
            if (asteroidModel != null && _allyIco != null)
            {
                // The relation is looked up with the player type derived from the owner name,
                // unlike the asteroid filter, which uses ANY.
                var diplomacyInfo = BaseService<DiplomacyService>.instance.getRelation(asteroidModel.OwnerName, DiplomacyService.GetPlayerTypeFromName(asteroidModel.OwnerName));
                AppUtils.Assert(diplomacyInfo != null, "Relation not found");
                // Stays null for relationships the switch does not list, such as TRADE_STATION, in
                // which case every icon is switched off.
                GameObject go = null;
                switch (diplomacyInfo.relationship)
                {
                    case DiplomacyRelationship.AI:
                        go = _alienIco;
                        break;
                    case DiplomacyRelationship.ENEMY:
                        go = _enemyIco;
                        break;
                    case DiplomacyRelationship.NEUTRAL:
                        go = _neutralIco;
                        break;
                    case DiplomacyRelationship.OWN:
                        go = _ownIco;
                        break;
                    case DiplomacyRelationship.UNION:
                        go = _allyIco;
                        break;
                }

                // Each icon is compared against the chosen one, so at most one stays active.
                _allyIco.SetActive(go == _allyIco);
                _neutralIco.SetActive(go == _neutralIco);
                _enemyIco.SetActive(go == _enemyIco);
                _alienIco.SetActive(go == _alienIco);
                _ownIco.SetActive(go == _ownIco);
            }
            UpdateSelection();
            OortView2.SelectedObjectObservable.AddObserver(this);
            
        }

        void OnDisable()
        {
            // The static observable is checked for null before unsubscribing.
            if (OortView2.SelectedObjectObservable != null)
            {
                OortView2.SelectedObjectObservable.RemoveObserver(this);
            }
        }

        private void UpdateSelection()
        {
            if(_selectionParent != null)
                _selectionParent.SetActive(_model != null && OortView2.Instance.SelectedObject != null && _model.Equals(OortView2.Instance.SelectedObject.Model));
        }
    }
}
