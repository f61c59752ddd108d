using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a controlled object active exactly when at least one checked object has its own active
/// flag set, rechecking on enable and every frame, including in edit mode.
/// </summary>
[ExecuteInEditMode]
public class EnableIfAnyEnabled : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _checkedObjects;

    [SerializeField]
    private GameObject _controlledObj;

    public void Recalculate()
    {
        foreach (GameObject checkedObj in _checkedObjects)
        {
            // activeSelf ignores parents, so a checked object under an inactive parent still
            // counts.
            if (checkedObj.activeSelf)
            {
                _controlledObj.SetActive(true);
                return;
            }
        }
        _controlledObj.SetActive(false);
    }

    void OnEnable()
    {
        Recalculate();
    }

    void Update()
    {
        Recalculate();
    }
}
