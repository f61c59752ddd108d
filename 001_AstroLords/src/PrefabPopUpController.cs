/*
 * Loads pop-ups from prefabs in Resources on demand and keeps one instantiated copy per name.
 * IsPopUpExistByName is the loading step: it turns backslashes into forward slashes, tries UIPath
 * and then UIPathAlt, and caches the instance under the last active UI root. OpenPopUp and
 * GetPopUpByName then read that cache and throw if the name was never loaded. Closing affects only
 * the top of the private stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPopUpController : BasePopUpController {
    [SerializeField] private List<GameObject> _popUpStack = new List<GameObject>();
    private Dictionary<string, GameObject> _cachedPopUp = new Dictionary<string, GameObject>();

    #region  overriders

    public override bool IsPopUpExistByName(string name) {
        name = name.Replace("\\", "/");
        if (_cachedPopUp.ContainsKey(name) && _cachedPopUp[name] != null) {
            return true;
        }
        var popup = Resources.Load(PopUpController.UIPath + name) as GameObject;
        if (popup == null) {
            popup = Resources.Load(PopUpController.UIPathAlt + name) as GameObject;
        }
        if (popup != null) {
            // The prefab asset is deactivated before AddChild, so the copy starts inactive and is
            // shown only when OpenPopUp activates it.
            popup.SetActive(false);
            var popupGO = NGUITools.AddChild(PopUpController.GetLastActiveUIRoot(), popup, true);
            popupGO.setScale(1);
            // Renamed to the normalised path so name comparisons on the stack match the cache key.
            popupGO.name = name;
            // A cached entry whose object was destroyed reaches this point and is replaced by the
            // new copy.
            if (_cachedPopUp.ContainsKey(name)) {
                _cachedPopUp.Remove(name);
            }
            _cachedPopUp.Add(name, popupGO);
            return true;
        }

        return false;
    }

    public GameObject GetPopUpByName(string name) {
        return _cachedPopUp[name.Replace("\\", "/")];
    }

    public override GameObject OpenPopUp(string name, List<GameObject> popUpStack, params object[] args) {
        name = name.Replace("\\", "/");
        if (_popUpStack.Count > 0 && _popUpStack[_popUpStack.Count - 1].name.Equals(name)) {
            return _popUpStack[_popUpStack.Count - 1];
        }

        NGUITools.SetActive(_cachedPopUp[name], true);
        popUpStack.Add(_cachedPopUp[name]);
        _popUpStack.Add(_cachedPopUp[name]);
        return _cachedPopUp[name];
    }

    public override bool ClosePopUp(string name) {
        if (_popUpStack.Count == 0) {
            return false;
        }
        // Only the top pop-up closes; the given name must match the stored, slash-normalised name
        // exactly.
        if (!_popUpStack[_popUpStack.Count - 1].name.Equals(name)) {
            return false;
        }

        NGUITools.SetActive(_popUpStack[_popUpStack.Count - 1], false);
        _popUpStack.RemoveAt(_popUpStack.Count - 1);
        return true;
    }

    /// <summary>
    /// Removes cache entries keyed by each object's name; the objects themselves are neither
    /// deactivated nor destroyed.
    /// </summary>
    public void UnRegisterPopUp(GameObject[] registeredPopUps) {
        foreach (var registeredPopUpData in registeredPopUps) {
            if (registeredPopUpData == null) { continue; }
            if (_cachedPopUp.ContainsKey(registeredPopUpData.name)) {
                _cachedPopUp.Remove(registeredPopUpData.name);
            }
        }
    }

    /// <summary>
    /// Drops references only; instantiated pop-ups stay in the scene.
    /// </summary>
    public override void UnloadPopUps() {
        _cachedPopUp.Clear();
        _popUpStack.Clear();
    }

    #endregion  overriders
}
