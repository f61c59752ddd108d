/*
 * When enabled, loads a GUI prefab from Resources, trying PopUpController.UIPath first and
 * UIPathAlt second. It instantiates the prefab at this object's position and raises
 * onGUIInstantiated. When disabled, it destroys that instance, so each enable creates a fresh
 * copy.
 */
using UnityEngine;

public class SceneGUIPrefabInstantiator : MonoBehaviour
{
    [SerializeField]
    private string _prefabPathInResourcesPopups;

    /// <summary>
    /// Static event, so subscribers hear from every instance of this component.
    /// </summary>
    public static event System.Action onGUIInstantiated;

    private GameObject _instance;

    private void OnEnable()
    {
        GameObject resource = Resources.Load(PopUpController.UIPath + _prefabPathInResourcesPopups) as GameObject;
        if (resource == null)
        {
            resource = Resources.Load(PopUpController.UIPathAlt + _prefabPathInResourcesPopups) as GameObject;
        }

        _instance = Instantiate(resource) as GameObject;
        _instance.transform.position = transform.position;

        if (onGUIInstantiated != null)
        {
            onGUIInstantiated.Invoke();
        }
    }

    private void OnDisable()
    {
        if (_instance != null)
        {
            Destroy(_instance);
            _instance = null;
        }
    }
}
