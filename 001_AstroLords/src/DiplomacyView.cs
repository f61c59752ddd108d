/*
 * Supplies the diplomacy scene's view objects from a serialized list and releases that list on
 * teardown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class DiplomacyView: BaseView {

    public List<GameObject> viewObjects;

    public override GameObject[] getViewObjects
    {
        get
        {
            // Each call returns a new array built from the list's current contents.
            return viewObjects.ToArray();
        }
    }

    public override void Dealloc()
    {
        viewObjects.Clear();
        viewObjects = null;
    }
}
