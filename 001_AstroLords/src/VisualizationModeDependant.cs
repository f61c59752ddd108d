/*
 * Switches objects on and off by a global visualization mode name. Every live instance registers
 * in a static list, and setting VisualizationMode re-runs Init on all of them. Each instance also
 * runs Init once at Awake if the master config exists, or otherwise when it is parsed. Init
 * resolves the enabled state, then toggles a linked object and recreates an instance from a prefab
 * or DLC bundle under this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisualizationModeDependant : MonoBehaviour {

    public const string DefaultVisualizationMode = "normal";
    public const string HalloweenVisualizationMode = "halloween";

    [SerializeField] private List<string> _enabledInModes;
    [SerializeField] private List<string> _disabledInModes;
    
    [SerializeField] private bool _enabledByDefault;
    [SerializeField] private GameObject _objToActivate;
    [SerializeField] private GameObject _prefabToInstantiate;
    [SerializeField] private string _DLCPrefabToInstantiate;
    [SerializeField] private string _DLCBundleName;

    private GameObject _instance;

    /// <summary>
    /// Instances are added in Awake and removed in OnDestroy.
    /// </summary>
    public static List<VisualizationModeDependant> _instances = new List<VisualizationModeDependant>();

    private static string _visualizationMode;
    public static string VisualizationMode {
        get {
            return _visualizationMode;
        }

        set {
            _visualizationMode = value;

            // Walks the list from the end.
            for (int i = _instances.Count - 1; i >= 0; i--) {
                _instances[i].Init();
            }
        }
    }

    void Awake() {
        _instances.Add(this);

        if (ConfigMaster.Instance != null) {
            Init();
        } else {
            // Init unsubscribes itself, so the deferred call happens at most once.
            ConfigMaster.OnMasterConfigParsed += Init;
        }
    }

    void OnDestroy() {
        _instances.Remove(this);
        ConfigMaster.OnMasterConfigParsed -= Init;
    }

    void Init() {
        ConfigMaster.OnMasterConfigParsed -= Init;

        // Resolution starts from the default; the enabled list turns the object on, and the
        // disabled list wins if the mode appears in both. Example: "halloween" listed in both
        // gives off.
        bool enabled = _enabledByDefault;
        string currMode = _visualizationMode;

        // Should this object be enabled in the current mode?
        if (_enabledInModes != null && _enabledInModes.Contains(currMode)) {
            enabled = true;
        }

        if (_disabledInModes != null && _disabledInModes.Contains(currMode)) {
            enabled = false;
        }

        // Destroying old instance if any
        if (_instance != null) {
            // The previous instance is destroyed on every Init, so repeated mode changes do not
            // pile up copies.
            Destroy(_instance);
            _instance = null;
        }

        if (!enabled) {
            // Hides the dependent object
            if (_objToActivate != null) {
                _objToActivate.SetActive(false);
            }            
        } else {
            // Shows the dependent object
            if (_objToActivate != null) {
                _objToActivate.SetActive(true);
            }

            // Shows instance
            if (_prefabToInstantiate != null) {
                _instance = ClassUtils.Instantiate(_prefabToInstantiate) as GameObject;
            }

            // When a DLC prefab name is set, it is loaded from the named bundle and assigned after
            // any plain prefab instance.
            if (!string.IsNullOrEmpty(_DLCPrefabToInstantiate)) {
                _instance = ClassUtils.Instantiate(DLC.Load(_DLCPrefabToInstantiate, _DLCBundleName) as GameObject) as GameObject;
            }

            if (_instance != null) {
                // The new instance is parented under this object.
                _instance.SetParent(gameObject);
            }
        }
    }    
}
