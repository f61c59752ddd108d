using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.Clean.Extensions;
using AstroLords.Base.Buildings;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Base
{
    public class BaseResourceContainer : MonoBehaviour
    {
        /// <summary>
        /// Prefabs in this array are matched against the branch-root type returned by
        /// BaseLogic.BuildingConfig.GetBranchRoot, so one entry serves every building type that
        /// shares that root.
        /// </summary>
        [SerializeField] private GameObject _singleConcretePrefab;
        [SerializeField] private GameObject _tripleConcretePrefab;
        [SerializeField] private Building[] _buildings;
        [SerializeField] private BuildingStatusIcon _buildingStatusPrefab;
        [SerializeField] private GameObject _buildingLevelIcon;
        [SerializeField] private GameObject _constructionProgressLabel;
        [SerializeField] private GameObject _salvageProgressLabel;
        [SerializeField] private GameObject _productionProgressBar;
        /// <summary>
        /// GetBuildingCollider looks up one entry per BuildingPositionType here, and uses the
        /// SingleHex entry as its fallback.
        /// </summary>
        [SerializeField] private BuildingCollider[] _buildingColliders;
        /// <summary>
        /// World position given to starbase instances, which are created without a parent.
        /// </summary>
        [SerializeField] private Vector3 _starbasePosition;
        [SerializeField] private HexHighlightView _hexHighlightPrefab;
        [SerializeField] private GameObject _starbaseSwitchingProgress;
        [SerializeField] private GameObject _cannonRepairProgress;
        /// <summary>
        /// These three effect prefabs are chosen by building footprint in
        /// GetProcessFinishingEffect; leaving one unassigned makes that footprint return null.
        /// </summary>
        [SerializeField] private GameObject _finishForDeuteriumEffect1Hex;
        [SerializeField] private GameObject _finishForDeuteriumEffect3Hex;
        [SerializeField] private GameObject _finishForDeuteriumEffect7Hex;
        /// <summary>
        /// Each of these four lists is a pool of interchangeable prefab variants; the crystal
        /// getters at the end of the class instantiate one picked at random.
        /// </summary>
        [SerializeField] private List<GameObject> _openedResourceHexCrystals;
        [SerializeField] private List<GameObject> _onlyMinesResourceHexCrystals;
        [SerializeField] private List<GameObject> _availableResourceHexCrystals;
        [SerializeField] private List<GameObject> _availableResourceHexCrystalsBig;

        /// <summary>
        /// Returns a new instance of the finishing effect for the given footprint. A footprint not
        /// handled by the switch leaves go null, so the caller gets null instead of an
        /// instantiation error, as it does for an unassigned prefab.
        /// </summary>
        public GameObject GetProcessFinishingEffect(BaseLogic.BuildingPositionType positionType)
        {
            GameObject go = null;
            switch (positionType)
            {
                case BaseLogic.BuildingPositionType.SingleHex:
                    go = _finishForDeuteriumEffect1Hex;
                break;
                case BaseLogic.BuildingPositionType.TripleHex:
                    go = _finishForDeuteriumEffect3Hex;
                break;
                case BaseLogic.BuildingPositionType.SevenHex:
                    go = _finishForDeuteriumEffect7Hex;
                break;
            }
            if (go == null)
            {
                return null;
            }
            return ClassUtils.Instantiate(go, false) as GameObject;
        }

        public static BaseResourceContainer Instance { get; private set; }

        /// <summary>
        /// The first container to wake becomes the static Instance. Any later one destroys its
        /// whole GameObject, not just this component, and returns before it can overwrite Instance.
        /// </summary>
        void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        /// <summary>
        /// This also runs on a duplicate destroyed in Awake, which leaves Instance pointing at the
        /// first container.
        /// </summary>
        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Resolves the prefab through the branch root rather than the exact type. For example,
        /// every type that GetBranchRoot maps to the same root gets the same Building prefab.
        /// NoBuilding and types with no matching prefab are logged as errors and return null.
        /// </summary>
        public Building GetBuildingGameObjectPrefab(EntityType entityType)
        {
            switch (entityType)
            {
                case EntityType.NoBuilding:
                    Debug.LogError("entityType == EntityType.NoBuilding.");
                    return null;
            }
            EntityType branchRootType = BaseLogic.BuildingConfig.GetBranchRoot(entityType);
            Building res = _buildings.FirstOrDefault(b => b.BuildingType == branchRootType);
            if (res == null)
            {
                Debug.LogError(string.Format("Unknown building type: {0}", entityType));
                return null;
            }
            
            return res;
        }

        /// <summary>
        /// Non-starbase buildings are parented under buildingsParent. A starbase is detached and
        /// placed at _starbasePosition; with no parent its local rotation and scale equal the world
        /// ones, so this resets them to identity and one.
        /// </summary>
        public Building GetBuildingGameObject(EntityType entityType, Transform buildingsParent)
        {
            Building bp = GetBuildingGameObjectPrefab(entityType);
            Building bo = (Building)ClassUtils.Instantiate(bp, true);
            if (!StarbaseModel.IsStarbase(entityType))
            {
                bo.transform.parent = buildingsParent;
            }
            else
            {
                bo.transform.parent = null;
                bo.transform.position = _starbasePosition;
                bo.transform.localRotation = Quaternion.identity;
                bo.transform.localScale = Vector3.one;
            }
            return bo;
        }

        /// <summary>
        /// Loads the view prefab from DLC storage and initialises it. An upgradeInd of -1 forces
        /// the transparent Default model. For example, (-1, branch 2) becomes upgradeInd 0, and the
        /// path ends in "DefaultTransparent". Returns null, with an error logged, when the prefab
        /// or its BuildingView component is missing.
        /// </summary>
        public static BuildingView GetBuildingModelPrefab(EntityType buildingType, int upgradeInd, int branchInd, bool isTransparent, BasesConfig.BaseType baseType)
        {
            if (upgradeInd == -1)
            {
                isTransparent = true;
                upgradeInd = 0;
            }

            // Debug override driven by DebugPanel. When the replacing model is one of the listed
            // types, it stands in for PowerPlant. Any other non-None value stands in for
            // RocketPlant instead. In both cases it applies only to opaque models, and the upgrade
            // index comes from DebugPanel too.
            switch (DebugPanel.PowerPlantReplacingModel)
            {
                case EntityType.Academy2:
                case EntityType.Laboratory2:
                case EntityType.Laboratory3:
                case EntityType.PowerPlantAntimatter:
                case EntityType.PowerPlantSolar:
                case EntityType.Warehouse2:
                case EntityType.Warehouse3:
                case EntityType.WeaponProductionSupport2:
                case EntityType.WeaponProductionSupport3:
                case EntityType.StarbaseSupport2:
                case EntityType.StarbaseSupport3:
                case EntityType.Academy3:
                case EntityType.MinibotsWarehouse2:
                case EntityType.MinibotsWarehouse3:
                    if (buildingType == EntityType.PowerPlant && DebugPanel.PowerPlantReplacingModel != EntityType.None && !isTransparent)
                    {
                        buildingType = DebugPanel.PowerPlantReplacingModel;
                        upgradeInd = DebugPanel.PowerPlantReplacingUpgradeInd;
                    }
                    break;
                default:
                    if (buildingType == EntityType.RocketPlant && DebugPanel.PowerPlantReplacingModel != EntityType.None && !isTransparent)
                    {
                        buildingType = DebugPanel.PowerPlantReplacingModel;
                        upgradeInd = DebugPanel.PowerPlantReplacingUpgradeInd;
                    }
                    break;
            }

            string path = GetPathForBuilding(buildingType, baseType, upgradeInd, branchInd);
            // The transparent variant is stored under the same path with "Transparent" appended.
            if (isTransparent) path += "Transparent";
            GameObject go = DLC.Load(path, "Buildings") as GameObject;
            if (go == null)
            {
                Debug.LogError(string.Format("Prefab for building {0}, upgradeInd={1}, branchInd={2}, isTransparent={3}",
                                             buildingType.ToString(), upgradeInd, branchInd, isTransparent));
                return null;
            }
            BuildingView buildingView = go.GetComponent<BuildingView>();
            if (buildingView == null)
            {
                Debug.LogError(string.Format("BuildingView not found on prefab for building {0}, upgradeInd={1}, branchInd={2}, isTransparent={3}",
                                             buildingType.ToString(), upgradeInd, branchInd, isTransparent));
                return null;
            }
            // Init runs here on the prefab asset itself, and CreateBuildingModelInstance runs it
            // again on the pooled instance.
            buildingView.Init(buildingType, upgradeInd, baseType, isTransparent);
            return buildingView;
        }
        
        /// <summary>
        /// Creates instance of spawned building model
        /// </summary>
        public static BuildingView CreateBuildingModelInstance(EntityType buildingType, int upgradeInd, int branchInd, bool isTransparent, BasesConfig.BaseType baseType)
        {
            // Setting -1 makes GetBuildingModelPrefab load the Default transparent prefab. The
            // local upgradeInd stays -1, though, so the pooled instance is initialised with -1,
            // while the prefab was initialised with 0.
            if (isTransparent) upgradeInd = -1;
            BuildingView prefab = GetBuildingModelPrefab(buildingType, upgradeInd, branchInd, isTransparent, baseType);
            // Instances come from Pool.Instance rather than a fresh instantiation, so the second
            // Init call below re-applies the type, upgrade and transparency settings to a view
            // that may have been reused.
            BuildingView bv = Pool.Instance.Pop(prefab) as BuildingView;
            bv.Init(buildingType, upgradeInd, baseType, isTransparent);
            return bv;
        }

        /// <summary>
        /// Builds the resource path under "Buildings/&lt;type&gt;/". MainBuilding on MAIN_PREMIUM_2
        /// gets an extra folder named after the base type, and StarbasePremium gets "BasePremium/".
        /// An upgradeInd of 0 maps to "Default" and ignores branchInd. Otherwise branchInd is shown
        /// one-based. For example, MainBuilding, MAIN_PREMIUM_2, upgrade 2, branch 0 gives
        /// "Buildings/MainBuilding/MAIN_PREMIUM_2/Upgrade2Branch1".
        /// </summary>
        static string GetPathForBuilding(EntityType buildingType, BasesConfig.BaseType baseType, int upgradeInd, int branchInd)
        {
            string path = string.Format("Buildings/{0}/", buildingType.ToString());
            if (buildingType == EntityType.MainBuilding && baseType == BasesConfig.BaseType.MAIN_PREMIUM_2)
            {
                path += string.Format("{0}/", baseType.ToString());
            }
            if (buildingType == EntityType.StarbasePremium)
            {
                path += "BasePremium/";
            }
			if (upgradeInd == 0) path += "Default";
            else path += string.Format("Upgrade{0}Branch{1}", upgradeInd, branchInd + 1);
            return path;
        }

        /// <summary>
        /// SevenHex has no concrete prefab and gets an empty, freshly created GameObject instead.
        /// Any position type outside the three handled cases throws InvalidOperationException
        /// rather than returning null.
        /// </summary>
        public GameObject GetConcreteGameObject(BaseLogic.BuildingPositionType type)
        {
            switch (type)
            {
                case BaseLogic.BuildingPositionType.SingleHex:
                    return (GameObject)ClassUtils.Instantiate(_singleConcretePrefab, false);
                case BaseLogic.BuildingPositionType.TripleHex:
                    return (GameObject)ClassUtils.Instantiate(_tripleConcretePrefab, false);
                case BaseLogic.BuildingPositionType.SevenHex:
                    return new GameObject("concrete for 7 hexed buildings dummy");
            }

            throw new System.InvalidOperationException(string.Format("Unknown building position type: {0}", type));
        }

        public HexHighlightView GetHexHighlightInstance()
        {
            return ClassUtils.Instantiate(_hexHighlightPrefab, true) as HexHighlightView;
        }

        /// <summary>
        /// The empty path in the default branch is what turns an unhandled position type into a
        /// null result. A prefab without a ConstructionScaffoldingView component also yields null.
        /// </summary>
        public ConstructionScaffoldingView GetConstructionScaffolding(BaseLogic.BuildingPositionType type)
        {
            string path;
            switch (type)
            {
                case BaseLogic.BuildingPositionType.SingleHex:
                    path = "Buildings/Other/Scaffolding1Hex";
                    break;
                case BaseLogic.BuildingPositionType.TripleHex:
                    path = "Buildings/Other/Scaffolding3Hex";
                    break;
                case BaseLogic.BuildingPositionType.SevenHex:
                    path = "Buildings/Other/Scaffolding7Hex";
                    break;
                default:
                    path = string.Empty;
                    break;
            }

            if (string.IsNullOrEmpty(path)) return null;

            ConstructionScaffoldingView buildingPrefab =
                (DLC.Load(path, "Buildings") as GameObject).GetComponent<ConstructionScaffoldingView>();
            if (buildingPrefab == null) return null;

            return (ConstructionScaffoldingView)ClassUtils.Instantiate(buildingPrefab, false);
        }

        /// <summary>
        /// Same footprint-to-path mapping as the scaffolding, but this returns the bare GameObject.
        /// It is null for an unhandled type or a prefab that fails to load.
        /// </summary>
        public GameObject GetConstructionSelection(BaseLogic.BuildingPositionType type)
        {
            string path;
            switch (type)
            {
                case BaseLogic.BuildingPositionType.SingleHex:
                    path = "Buildings/Other/Selection1Hex";
                    break;
                case BaseLogic.BuildingPositionType.TripleHex:
                    path = "Buildings/Other/Selection3Hex";
                    break;
                case BaseLogic.BuildingPositionType.SevenHex:
                    path = "Buildings/Other/Selection7Hex";
                    break;
                default:
                    path = string.Empty;
                    break;
            }

            if (string.IsNullOrEmpty(path)) return null;

            GameObject prefab = DLC.Load(path, "Buildings") as GameObject;
            if (prefab == null) return null;

            return (GameObject)ClassUtils.Instantiate(prefab, false);
        }

        /// <summary>
        /// Loads the holder prefab and instantiates its WorkersBunchView component. It returns null
        /// only if the holder itself fails to load.
        /// </summary>
        public WorkersBunchView CreateWorkerView()
        {
            GameObject prefab = DLC.Load("Buildings/Other/WorkersBunchHolder", "Buildings") as GameObject;
            if (prefab == null) return null;

            var view = prefab.GetComponent<WorkersBunchView>();
            return ClassUtils.Instantiate(view, true) as WorkersBunchView;
        }

        public BuildingStatusIcon GetBuildingStatusIcon()
        {
			return (BuildingStatusIcon) ClassUtils.Instantiate(_buildingStatusPrefab, true);
        }

        public GameObject GetConstructionProgressLabel()
        {
            return (GameObject)ClassUtils.Instantiate(_constructionProgressLabel, false);
        }

        public GameObject GetSalvageProgressLabel()
        {
            return (GameObject)ClassUtils.Instantiate(_salvageProgressLabel, false);
        }

        public GameObject GetProductionProgressBar()
        {
            return (GameObject)ClassUtils.Instantiate(_productionProgressBar, false);
        }

        public GameObject GetBuildingLevelIcon()
        {
			return (GameObject) ClassUtils.Instantiate(_buildingLevelIcon, true);
        }

        public GameObject GetStarbaseSwitchingProgress()
        {
            return (GameObject) ClassUtils.Instantiate(_starbaseSwitchingProgress, true);
        }

        public GameObject GetCannonRepairProgress()
        {
            return (GameObject) ClassUtils.Instantiate(_cannonRepairProgress, true);
        }

        /// <summary>
        /// Picks the collider prefab registered for positionType. When none is registered, it logs
        /// a warning and instantiates the SingleHex collider instead. First throws if that
        /// SingleHex entry is also absent. The fallback path passes false to
        /// ClassUtils.Instantiate, while the normal path passes true.
        /// </summary>
        public BuildingCollider GetBuildingCollider(BaseLogic.BuildingPositionType positionType)
        {
            BuildingCollider buildingCollider =
                _buildingColliders.FirstOrDefault(bc => bc.PositionType == positionType);
            if (buildingCollider == null)
            {
                Debug.LogWarning(" building of positionType: " + positionType + " can not find colliders");
                return (BuildingCollider) ClassUtils.Instantiate(_buildingColliders.First(bc => bc.PositionType == BaseLogic.BuildingPositionType.SingleHex), false);
            }
            return (BuildingCollider) ClassUtils.Instantiate(buildingCollider, true);
        }

        /// <summary>
        /// This and the three crystal getters below pick a random element of their list with
        /// UnityEngine.Random.Range. They instantiate it through Object.Instantiate directly rather
        /// than through ClassUtils.
        /// </summary>
        public GameObject GetOpenedResourceHexCrystal()
        {
            return Instantiate(_openedResourceHexCrystals[UnityEngine.Random.Range(0, _openedResourceHexCrystals.Count - 1)]) as GameObject;
        }

        public GameObject GetOnlyMinesResourceHexCrystal()
        {
            return Instantiate(_onlyMinesResourceHexCrystals[UnityEngine.Random.Range(0, _onlyMinesResourceHexCrystals.Count - 1)]) as GameObject;
        }

        public GameObject GetAvailableMinesResourceHexCrystal()
        {
            return Instantiate(_availableResourceHexCrystals[UnityEngine.Random.Range(0, _availableResourceHexCrystals.Count - 1)]) as GameObject;
        }

        public GameObject GetAvailableMinesResourceHexCrystalBig()
        {
            return Instantiate(_availableResourceHexCrystalsBig[UnityEngine.Random.Range(0, _availableResourceHexCrystalsBig.Count - 1)]) as GameObject;
        }
    }
}
