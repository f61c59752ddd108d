using UnityEngine;

/// <summary>
/// Exposes enabling, disabling and toggling of one target object as handlers that take a sender,
/// which they ignore; Toggle flips the target's own active flag.
/// </summary>
public class EnableDisableGameObject : MonoBehaviour
{
    [SerializeField]
    private GameObject _gameObject;

    public void Enable(GameObject sender)
    {
        _gameObject.SetActive(true);
    }

    public void Disable(GameObject sender)
    {
        _gameObject.SetActive(false);
    }

    public void Toggle(GameObject sender)
    {
        _gameObject.SetActive(!_gameObject.activeSelf);
    }
}
