/*
 * Caches the layout of the player's main base and uses it to fill the object pool with building
 * views ahead of time. On login the base type and each building's type and upgrade index are
 * written as binary, then stored in PlayerPrefs as Base64. Once the login scene is ready, the data
 * is read back and Update builds one building view every half second and pushes it into Pool. A
 * single instance survives scene loads while the target is the base or login scene, and preloading
 * stops when any other scene loads.
 */
using System.IO;
using AstroLords.Base.Buildings;
using Assets.Scripts.Base;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using UnityEngine;

public class BuildingsPoolManager : MonoBehaviour {
    private const string PrefKey = "CachedMainBase";
    /// <summary>
    /// Seconds between two building instantiations, which spreads the load cost over several
    /// frames. For example, 10 saved buildings take about 5 seconds, plus one more tick to report
    /// completion.
    /// </summary>
    private const float BuildingsPreloadingInterval = 0.5f;

    [SerializeField]
    private bool _disabled;

    private BaseType _savedBaseType;
    /// <summary>
    /// Used as a queue: Update takes from the front until it is empty.
    /// </summary>
    private System.Collections.Generic.List<BuildingModelDesc> _savedBuildings;

    private bool _isPreLoadingBuildings;
    private float _preloadingNextBuildingRemainingTime;

    public static BuildingsPoolManager Instance { get; private set; }

    /// <summary>
    /// Keeps only the first instance; later copies destroy themselves before subscribing to scene
    /// events.
    /// </summary>
    private void Awake() {
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        BaseClient.DontDestroyOnLoad(gameObject, true);

        Scene.OnSceneChangingStarted += OnSceneChangingStarted;
        Scene.OnSceneLoad += OnSceneChanged;
    }

    /// <summary>
    /// The pool manager lives only while heading to the base or login scene; any other target
    /// destroys it, which also unsubscribes it in OnDestroy.
    /// </summary>
    private void OnSceneChangingStarted() {
        if (Scene.TargetScene != "base" && Scene.TargetScene != "login") {
            Destroy(gameObject);
        }
    }

    public static void Clear() {
        if (Instance != null) {
            Destroy(Instance.gameObject);
        }
    }

    private void OnDestroy() {
        Scene.OnSceneChangingStarted -= OnSceneChangingStarted;
        Scene.OnSceneLoad -= OnSceneChanged;

        if (Instance == this) {
            Instance = null;
        }
    }

    public void OnLogin() {
        SaveMainBaseBuildingsLocally();
    }

    /// <summary>
    /// Layout: an Int32 base type, then the building count, then a pair of Int32 values (type and
    /// upgrade index) for each building. The reader reads every field as Int32, so a base with 2
    /// buildings is 4+4+2*8 = 24 bytes, which is 32 Base64 characters.
    /// </summary>
    private void SaveMainBaseBuildingsLocally() {
        var dataStream = new MemoryStream(1000);
        var dataStreamWriter = new BinaryWriter(dataStream);

        // The main base is the one at index 0 of the current player.
        var mainBase = AstroLords.Player.PlayerModel.CurrPlayer.GetBaseModel(AstroLords.Player.PlayerModel.CurrPlayer.GetBaseIdByIndex(0));

        _savedBaseType = mainBase.Type;

        dataStreamWriter.Write((int) _savedBaseType);
        dataStreamWriter.Write(mainBase.BuildingsCount);
        foreach (var currBuilding in mainBase.Buildings) {
            dataStreamWriter.Write((int) currBuilding.BuildingType);
            var buildingUpgradeInd = BaseLogic.BuildingConfig.GetUpgradeInd(currBuilding.BuildingType, currBuilding.Level, _savedBaseType);
            dataStreamWriter.Write(buildingUpgradeInd);
        }

        dataStreamWriter.Close();
        var data = dataStream.ToArray();
        var dataString = System.Convert.ToBase64String(data);
        PlayerPrefs.SetString(PrefKey, dataString);
    }

    /// <summary>
    /// Starts from an empty list and BaseType.NONE, so a missing or empty pref leaves nothing to
    /// preload.
    /// </summary>
    private void LoadMainBaseBuildingsLocally() {
        _savedBuildings = new System.Collections.Generic.List<BuildingModelDesc>();
        _savedBaseType = BaseType.NONE;

        var dataString = PlayerPrefs.GetString(PrefKey, string.Empty);
        if (string.IsNullOrEmpty(dataString)) {
            return;
        }

        var data = System.Convert.FromBase64String(dataString);
        if (data == null || data.Length == 0) {
            return;
        }

        var dataStream = new MemoryStream(data);
        var dataStreamReader = new BinaryReader(dataStream);

        _savedBaseType = (BaseType) dataStreamReader.ReadInt32();

        var buildingsCount = dataStreamReader.ReadInt32();
        for (var i = 0; i < buildingsCount; i++) {
            var buildingType = (EntityType) dataStreamReader.ReadInt32();
            var buildingUpgradeInd = dataStreamReader.ReadInt32();
            _savedBuildings.Add(new BuildingModelDesc(buildingType, buildingUpgradeInd));
        }

        dataStreamReader.Close();
    }

    /// <summary>
    /// Preloading starts only when an instance exists, which requires Awake to have run earlier.
    /// </summary>
    public static void OnLoginSceneInited() {
        if (Instance != null) {
            Instance.StartBuildingsPreloading();
        }
    }

    private void Update() {
        if (_disabled) {
            return;
        }
        UpdateBuildingsPreloading();
    }

    private void StartBuildingsPreloading() {
        LoadMainBaseBuildingsLocally();
        // A negative remaining time makes the first building instantiate on the very next Update,
        // with no wait.
        _preloadingNextBuildingRemainingTime = -1;
        _isPreLoadingBuildings = true;
    }

    /// <summary>
    /// Each tick pops the first saved entry and creates its view. Starbase types go through the
    /// starbase factory, which is given UpgradeInd + 1 and a premium flag for StarbasePremium;
    /// every other type goes through BaseResourceContainer. Views that come out null are not pushed
    /// to the pool.
    /// </summary>
    private void UpdateBuildingsPreloading() {
        if (!_isPreLoadingBuildings) {
            return;
        }
        _preloadingNextBuildingRemainingTime -= Time.deltaTime;
        if (_preloadingNextBuildingRemainingTime > 0) {
            return;
        }
        _preloadingNextBuildingRemainingTime = BuildingsPreloadingInterval;

        // An empty queue ends preloading one interval after the last building, logging once.
        if (_savedBuildings.Count == 0) {
            _isPreLoadingBuildings = false;
            Debug.Log("Buildings ready");
            return;
        }

        var nextSavedBuilding = _savedBuildings[0];
        _savedBuildings.RemoveAt(0);

        BuildingView buildingView;
        if (!AstroLords.Base.Buildings.StarbaseModel.IsStarbase(nextSavedBuilding.BuildingType)) {
            buildingView = BaseResourceContainer.CreateBuildingModelInstance(nextSavedBuilding.BuildingType, nextSavedBuilding.UpgradeInd, 0, false, _savedBaseType);
        } else {
            var starbase = Assets.Scripts.Base.CommonResourceContainer.CreateStarbaseInstance(nextSavedBuilding.UpgradeInd + 1, null, nextSavedBuilding.BuildingType == EntityType.StarbasePremium, false, true);
            buildingView = starbase != null ? starbase.GetComponent<BuildingView>() : null;
        }
        if (buildingView != null) {
            Pool.Instance.Push(buildingView);
        }
    }


    /// <summary>
    /// Loading any scene other than login or loading drops the remaining queue and stops
    /// preloading.
    /// </summary>
    private void OnSceneChanged(string sceneName) {
        if (Scene.CurrentSceneName != "login" && Scene.CurrentSceneName != "loading" && Scene.CurrentSceneName != "login") {
            if (_savedBuildings != null) {
                _savedBuildings.Clear();
            }
            _isPreLoadingBuildings = false;
        }
    }

    /// <summary>
    /// One saved entry: a building type and the upgrade index read back from PlayerPrefs.
    /// </summary>
    private class BuildingModelDesc {
        public readonly EntityType BuildingType;
        public readonly int UpgradeInd;

        public BuildingModelDesc(EntityType buildingType, int upgradeInd) {
            BuildingType = buildingType;
            UpgradeInd = upgradeInd;
        }
    }

}
