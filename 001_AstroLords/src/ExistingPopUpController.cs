/*
 * Manages pop-ups that already exist as scene objects. Groups of GameObjects are registered under
 * a key in _map, reparented to the last active UI root, and found by GameObject name across all
 * groups. Opening activates a pop-up and pushes it on both the caller's stack and _popUpStack,
 * recording it by name in _popUpStackMap, while closing succeeds only for the pop-up on top of
 * _popUpStack. Unregistering a key first removes every stacked pop-up of any registered group from
 * the stack, and UnloadPopUps destroys all registered objects and clears all three collections. A
 * pop-up must be registered before OpenPopUp can find it.
 */
using System.Collections.Generic;

using AstroLords.UI;

using UnityEngine;

public class ExistingPopUpController : BasePopUpController {
    /// <summary>
    /// Open pop-ups in opening order, with the last element as the top; SerializeField makes it
    /// visible in the Inspector.
    /// </summary>
    [SerializeField] private List<GameObject> _popUpStack = new List<GameObject>();
    /// <summary>
    /// Name-to-object index of stacked pop-ups, used by TryDeleteFromStack to find the entries to
    /// remove; each name appears at most once.
    /// </summary>
    private Dictionary<string, GameObject> _popUpStackMap = new Dictionary<string, GameObject>();

    /// <summary>
    /// Registered pop-up groups by registration key; entries read as null after their objects are
    /// destroyed, and lookups prune them.
    /// </summary>
    private readonly Dictionary<string, List<GameObject>> _map = new Dictionary<string, List<GameObject>>();

    #region overriders

    public override bool IsPopUpExistByName(string name) {
        return null != GetPopUpByName(name);
    }

    /// <summary>
    /// Closes every pop-up through PopUpController when the named pop-up is anywhere in the stack,
    /// not only on top.
    /// </summary>
    public void CloseAllPopupsIfPopupIsInStack(string name) {
        GameObject popupGO = GetPopUpByName(name);
        if (_popUpStack.Contains(popupGO)){
            PopUpController.Instance.closeAllPopups();
        }
    }

    public override GameObject OpenPopUp(string name, List<GameObject> popUpStack, params object[] args) {
        GameObject popUpGO = GetPopUpByName(name);
        // Read before the parent changes, because assigning transform.parent keeps the world
        // position and would otherwise shift the local offset.
        Vector3 saveLocalPos = popUpGO.transform.localPosition;
        // Opening the pop-up that is already on top returns it unchanged, so repeated opens do not
        // push duplicates.
        if (_popUpStack.Count > 0 && _popUpStack[_popUpStack.Count - 1] != null && _popUpStack[_popUpStack.Count - 1].name.Equals(name)) {
            return _popUpStack[_popUpStack.Count - 1];
        }

        popUpGO.transform.parent = PopUpController.GetLastActiveUIRoot().transform;
        popUpGO.transform.localPosition = saveLocalPos;// need to keep popup in the same place
        NGUITools.SetActive(popUpGO, true);
        popUpStack.Add(popUpGO);
        _popUpStack.Add(popUpGO);
        // A pop-up opened again while lower in the stack is pushed a second time, but the name map
        // keeps one entry, because Dictionary.Add throws on a duplicate key.
        if (_popUpStackMap.ContainsKey(popUpGO.name))return popUpGO;
        _popUpStackMap.Add(popUpGO.name, popUpGO);
        return popUpGO;
    }

    public override bool ClosePopUp(string name) {
        if (_popUpStack.Count == 0) {
            return false;
        }
        _popUpStackMap.Remove(name);
        // A destroyed top entry is discarded and reported as not closed.
        if (null == _popUpStack[_popUpStack.Count - 1]) {
            _popUpStack.RemoveAt(_popUpStack.Count - 1);
            return false;
        }
        // Only the top pop-up can be closed; a different name leaves the stack list untouched.
        if (!_popUpStack[_popUpStack.Count - 1].name.Equals(name)) {
            return false;
        }

        NGUITools.SetActive(_popUpStack[_popUpStack.Count - 1], false);
        if (_popUpStack.Count > 0) {
            _popUpStack.RemoveAt(_popUpStack.Count - 1);
        }
        return true;
    }

    /// <summary>
    /// Walks from the top down to the first match and returns the entry below it; the bottom entry
    /// or an absent popup yields null. Example: stack [A, B, C] with popup C gives B.
    /// </summary>
    public GameObject GetPreviousPopup(GameObject popup)
    {
        for (var i = _popUpStack.Count - 1; i >= 0; i--) {
            if (_popUpStack[i] == popup && i > 0) {
                return _popUpStack[i - 1];
            }
        }
        return null;
    }

    /// <summary>
    /// Registers PopUps. Using please for simple PopUps with single page.
    /// </summary>
    /// <param name="registeredPopUps">Registered pop ups.</param>
    /// <param name="key">Key.</param>
    public void RegisterPopUp(GameObject[] registeredPopUps, string key) {
        // An existing key merges the new objects into its group, skipping names already present,
        // instead of adding the key twice.
        if (_map.ContainsKey(key)) {
            AddToMapByKey(registeredPopUps, key);
            MovePopUpToLastUIRoot(key);
            return;
        }
        // A new key takes the array converted to a list; every object in the group is then moved
        // under the last active UI root.
        _map.Add(key, ListUtils.convertArrayListToList(registeredPopUps));
        MovePopUpToLastUIRoot(key);
        Log();
    }

    private void Log() {
    }

    public void UnRegisterPopUp(string key) {
        TryDeleteFromStack(key);
        if (_map.ContainsKey(key)) {
            _map.Remove(key);
        }
        Log();
    }

    private void UnregisterByName(string key) {
        foreach (var data in _map.Values) {
            for (int i = data.Count - 1; i >= 0; --i) {
                if (data[i] == null || data[i].name.Equals(key)) {
                    data.RemoveAt(i);
                }
            }
        }
        Log();
    }

    private void AddToMapByKey(GameObject gameObject, string key) {
        if (!_map.ContainsKey(key)) {
            return;
        }
        if (null != getPopUpByNameFromCollection(key)) {
            return;
        }
        _map[key].Add(gameObject);
        Log();
    }

    private GameObject getPopUpByNameFromCollection(string key) {
        var collection = _map[key];
        foreach (var popup in collection) {
            if (null == popup) { continue; }
            if (popup.name.Equals(key)) {
                return popup;
            }
        }
        return null;
    }

    private void AddToMapByKey(GameObject[] registeredPopUp, string key) {
        if (!_map.ContainsKey(key)) {
            return;
        }
        var collection = _map[key];
        // Null entries are purged first so the name comparison below can read every remaining
        // element.
        collection.RemoveAll(popup => popup == null);
        for (int i = 0; i < registeredPopUp.Length; i++) {
            bool isAddToMap = true;
            for (int j = 0; j < collection.Count; ++j) {
                // Example: group [A, B] and array [B, C] logs a warning for B and ends as [A, B,
                // C].
                if (collection[j].name.Equals(registeredPopUp[i].name)) {
                    Debug.LogWarning("PopUp " + registeredPopUp[i].name + "exist in map");
                    isAddToMap = false;
                    break;
                }
            }
            if (isAddToMap) {
                collection.Add(registeredPopUp[i]);
            }
        }
        _map[key] = collection;
        Log();
    }

    private void TryDeleteFromStack(string key) {
        // Nothing happens for an unknown key; for a known key, every group is scanned, not only
        // that key's group.
        if (!_map.ContainsKey(key)) {
            return;
        }
        foreach (var popupCollection in _map.Values) {
            foreach (var showingPopUp in popupCollection) {
                if (null == showingPopUp || !_popUpStackMap.ContainsKey(showingPopUp.name))continue;
                _popUpStack.Remove(_popUpStackMap[showingPopUp.name]);
                _popUpStackMap.Remove(showingPopUp.name);
            }
        }
        Log();
    }

    private GameObject GetPopUpByName(string name) {
        foreach (var data in _map.Values) {
            // Iterates backwards so removing a destroyed entry does not skip the next one; the
            // first name match, in dictionary enumeration order, is returned.
            for (int i = data.Count - 1; i >= 0; --i) {
                if (data[i] == null) {
                    data.RemoveAt(i);
                }
                else if (data[i].name.Equals(name)) {
                    return data[i];
                }
            }
        }
        return null;
    }

    private void MovePopUpToLastUIRoot(string key) {
        if (!_map.ContainsKey(key)) {
            return;
        }
        var activeUIRoot = PopUpController.GetLastActiveUIRoot();
        var collection = _map[key];
        foreach (var gameObject in collection) {
            gameObject.transform.parent = activeUIRoot.transform;
        }
    }

    public override void UnloadPopUps() {
        // Objects are destroyed before the collections are cleared, because clearing first would
        // lose the references.
        foreach (var data in _map.Values) {
            foreach (var gameObject in data) {
                if (gameObject != null) {
                    Destroy(gameObject);
                }
            }
        }
        _map.Clear();
        _popUpStack.Clear();
        _popUpStackMap.Clear();
        Log();
    }

    #endregion overriders

    /// <summary>
    /// Empties only _popUpStack; the name map and the registered groups stay as they are.
    /// </summary>
    public void ClearStack() {
        _popUpStack.Clear();
    }
}
