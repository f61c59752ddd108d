/*
 * Drives one base marker on the Oort map from its diplomacy info. Each data change shows at most
 * one relationship icon, plus the username, coordinates and name label, according to the filter
 * flags of the OortModel assigned through the write-only model property. That model must be set
 * before data arrives, or only the listener update runs. Init subscribes to the OortModel's
 * current-base event and Dealloc unsubscribes; the handler toggles the selection object on the
 * marker whose data matches the current base.
 */
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.OortCloud;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Oort {
  public class StarObserverBehaviour : BaseRecursiveDataTypeObserverBehaviour<DiplomacyBaseInfo> {

    [SerializeField]
    private Transform _transform;

    [SerializeField]
    private GameObject _goOwn, _goUnion, _goEnemy, _goAi, _goNeutral, _goClan, _goLabel, _goLocation, _goUsername, _goSelection;

    private OortModel _model;
    private bool _isNube;

    private SphereCollider _collider;
    private bool _isAccess;
    
    public bool isVissible;

    public override void Init() {
      isVissible = false;
      base.Init();
      OortModel.Instance.OnCurrentBaseChange += OnCurrentBaseChange;
    }

    public override void Dealloc() {
      base.Dealloc();
      if (OortModel.Instance != null) {
        OortModel.Instance.OnCurrentBaseChange -= OnCurrentBaseChange;
      }
      _model = null;
    }

    public OortModel model {
      set {
        _model = value;
      }
    }

    public override void OnEnable() {
      base.OnEnable();
      // Cached on each enable; it is null when the attached collider is not a SphereCollider.
      _collider = collider as SphereCollider;
      if (GetData == null) {
        return;
      }
      UpdateData();
    }

    protected override void DataHasChanged(string key, DiplomacyBaseInfo data) {
      base.DataHasChanged(key, data);
      SetValueToListener(data, gameObject);

      // Without the icon objects or an assigned model, only the listener update above takes place.
      if (null == _goUnion || _model == null) {
        return;
      }
      // True when the model's filter flags admit this relationship; every element below stays
      // hidden when it is false.
      _isAccess = OortUtils.isFilterFlag(_model.filterFlag, data.relationship.relationship);
      _isNube = ScienceService.instance.isOwnNube && _isAccess && data.relationship.relationship == DiplomacyRelationship.NEUTRAL;

      // Each relationship icon needs both filter access and a matching relationship, so at most
      // one of them is active. The clan icon is always hidden.
      GameObjectUtils.setActive(_goOwn, _isAccess && data.relationship.relationship == DiplomacyRelationship.OWN);
      GameObjectUtils.setActive(_goUnion, _isAccess && data.relationship.relationship == DiplomacyRelationship.UNION);
      GameObjectUtils.setActive(_goAi, _isAccess && data.relationship.relationship == DiplomacyRelationship.AI);
      GameObjectUtils.setActive(_goEnemy, _isAccess && data.relationship.relationship == DiplomacyRelationship.ENEMY);
      GameObjectUtils.setActive(_goClan, false);
      GameObjectUtils.setActive(_goNeutral, _isAccess && data.relationship.relationship == DiplomacyRelationship.NEUTRAL);

      // The username sits lower, at 1 instead of 1.3, when _isNube holds.
      GameObjectUtils.setLocalYPosition(_goUsername, _isNube ? 1f : 1.3f);
      GameObjectUtils.setActive(_goUsername, _isAccess && OortUtils.isFilterFlag(_model.filterFlag, FilterOortBasesFlags.AstrlordNames));
      // Access is withdrawn only after the username step. This hides the coordinates and name
      // label for a _isNube neutral base, and for the player's own base whenever ScienceService
      // reports isOwnNube, while the username may still show.
      _isAccess = _isNube ? false : _isAccess;
      _isAccess = ScienceService.instance.isOwnNube && data.relationship.relationship == DiplomacyRelationship.OWN ? false : _isAccess;
      GameObjectUtils.setActive(_goLocation, _isAccess && OortUtils.isFilterFlag(_model.filterFlag, FilterOortBasesFlags.Coordinates));
      GameObjectUtils.setActive(_goLabel, _isAccess && OortUtils.isFilterFlag(_model.filterFlag, FilterOortBasesFlags.AsteroidNames));
    }

    private void OnCurrentBaseChange(DiplomacyBaseInfo currBase) {
      if (_goSelection == null) {
        return;
      }
      // Compared with ==, so only the marker whose data is the newly current base shows its
      // selection.
      _goSelection.SetActive(GetData == currBase);
    }
  }
}
