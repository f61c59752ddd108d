/*
 * Extension methods that gather every component of type T found on a transform or game object and
 * on all of its descendants, filling one list through depth-first recursion and returning it as an
 * array.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GetChildren
{
    private static void ProcessChild<T>(
        Transform aObj, ref List<T> aList)
        where T : Component
    {
        var component = aObj.GetComponent<T>();

        if (component != null)
        {
            aList.Add(component);
        }

        // The object's own component is added before its children are visited, so results follow
        // hierarchy order; inactive children are enumerated too.
        foreach (Transform transform in aObj)
        {
            ProcessChild<T>(transform, ref aList);
        }
    }

    public static T[] GetAllChilds<T>(this Transform aObj) 
        where T : Component
    {
        var components = new List<T>();

        ProcessChild(aObj, ref components);

        return components.ToArray();
    }

    public static T[] GetAllChilds<T>(this GameObject aObj) 
        where T : Component
    {
        var components = new List<T>();

        ProcessChild(aObj.transform, ref components);

        return components.ToArray();
    }
}
