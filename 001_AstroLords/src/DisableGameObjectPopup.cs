/*
 * A popup that turns scene objects, or one script on them, off or on by name. Input starting with
 * "like " matches every object whose name contains the rest of the text. Other input matches only
 * the first object with exactly that name. When the script field is filled, only that component is
 * toggled. The result is shown as a success or failure alert.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableGameObjectPopup : MonoBehaviour
{
    [SerializeField] private UIInput _objectNameInput;
    [SerializeField] private UIInput _scriptNameInput;

    /// <summary>
    /// Holds every object this popup has deactivated, so EnableGO can still find them by name.
    /// Entries stay in the list after they are enabled again.
    /// </summary>
    private List<GameObject> _disabledGOs = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DisableGO()
    {
        SetGOEnabled(false);
    }

    public void EnableGO()
    {
        SetGOEnabled(true);
    }

    private void SetGOEnabled(bool enabled)
    {
        List<GameObject> gameObjects = new List<GameObject>();
        if (_objectNameInput.text.StartsWith("like "))
        {
            // Removing the first 5 characters drops "like ", so "like Panel" searches for names
            // containing "Panel".
            string go_name = _objectNameInput.text.Remove(0, 5);
            Object[] gObjects = FindSceneObjectsOfType(typeof (GameObject));
            foreach (Object o in gObjects)
            {
                GameObject obj = (GameObject)o;
                if (obj.name.Contains(go_name))
                    gameObjects.Add(obj);
            }
            // Remembered objects are added when they match and are not already listed.
            foreach (GameObject go in _disabledGOs)
            {
                if (go.name.Contains(go_name) && !gameObjects.Contains(go))
                    gameObjects.Add(go);
            }
        }
        else
        {
            Object[] gObjects = FindSceneObjectsOfType(typeof(GameObject));
            foreach (Object o in gObjects)
            {
                GameObject obj = (GameObject)o;
                if (obj.name == _objectNameInput.text)
                {
                    gameObjects.Add(obj);
                    // Exact-name mode stops at the first match, so duplicate names affect only one
                    // object.
                    break;
                }
            }
            foreach (GameObject go in _disabledGOs)
            {
                if (go.name == _objectNameInput.text && !gameObjects.Contains(go))
                {
                    gameObjects.Add(go);
                    break;
                }
            }
        }

        // One failed object turns the whole result into "fail"; an empty match list still reports
        // "success".
        bool result = true;
        foreach (GameObject gameObject in gameObjects)
        {
            if (!SetGOEnabled(gameObject, enabled))
                result = false;
        }

        // The popup closes before the alert is shown.
        PopUpController.Instance.closePopup();
        if(!result)
            PopUpController.Instance.showAlertWithMessageKey("fail");
        else
            PopUpController.Instance.showAlertWithMessageKey("success");
    }

    private bool SetGOEnabled(GameObject go, bool enabled)
    {
        if (go == null)
            return false;

        if (string.IsNullOrEmpty(_scriptNameInput.text))
        {
            go.SetActive(enabled);
            if(!enabled && !_disabledGOs.Contains(go))
                _disabledGOs.Add(go);
        }
        else
        {
            // The component is looked up by its type name; failure is reported when it is missing
            // or is not a MonoBehaviour.
            MonoBehaviour mono = go.GetComponent(_scriptNameInput.text) as MonoBehaviour;
            if (mono == null)
                return false;
            mono.enabled = enabled;
        }
        return true;
    }

    public void Close()
    {
        PopUpController.Instance.closePopup();
    }
}
