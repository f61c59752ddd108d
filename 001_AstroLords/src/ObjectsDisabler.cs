/*
 * Deactivates, once in Awake, each listed GameObject whose entry has disable set. Entries with
 * disable cleared are skipped and never activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectsDisabler : MonoBehaviour
{
    [SerializeField]
    private List<DisablableObject> objects;

    void Awake()
    {
        foreach (var disablableObject in objects)
        {
            if (!disablableObject.disable)
            {
                continue;
            }

            disablableObject.obj.SetActive(false);
        }
    }

    [System.Serializable]
    public class DisablableObject
    {
        public GameObject obj;
        public bool disable = true;
    }

}
