/*
 * Helpers that create GameObjects, either empty, from a prefab or from a Resources path, then
 * parent them and reset local position and, in some overloads, scale. A separate table sorts an
 * index into numbered groups. The prefab and Resources variants go through ClassUtils.Instantiate,
 * except createPrefab(GameObject, GameObject), which uses NGUITools.AddChild.
 */
using UnityEngine;

public class AppFactory
{
    public AppFactory()
    {
    }

    public static GameObject createEmptyGameObject(string name, Transform parentTransform)
    {
        GameObject tmp = new GameObject (name);
		tmp.transform.parent = parentTransform;
		// Setting parent keeps the world position, so localPosition is reset afterwards to place
		// the object at the parent's origin.
		tmp.transform.localPosition = Vector3.zero;

        return tmp;
    }
    
    /// <summary>
    /// With the default null parent the object stays at the scene root, at the world origin.
    /// </summary>
    public static T createEmptyGameObjectWithComponent<T>(Transform parentTransform = null) where T : Component
    {
        GameObject tmp = new GameObject (typeof(T).Name);
		tmp.transform.parent = parentTransform;
		tmp.transform.localPosition = Vector3.zero;
		
        return tmp.AddComponent<T>();
    }

    public static Transform createGameObject(Transform prefab, Transform parent)
    {
        Transform tmp = (Transform)ClassUtils.Instantiate(prefab);
        tmp.parent = parent;
        tmp.localPosition = Vector3.zero;
        tmp.localScale = Vector3.one;
        return tmp;
    }

    public static Transform createGameObject(Transform prefab)
    {
        return createGameObject(prefab, null);
    }

    public static GameObject CreateGameObjectFromResources(string path, Transform parent)
    {
        GameObject tmp = (GameObject)ClassUtils.Instantiate(Resources.Load(path));
        // Unlike the generic overload, this one leaves position and scale as instantiated.
        tmp.transform.parent = parent;

        return tmp;
    }

    public static T CreateGameObjectFromResources<T>(string path, Transform parent, bool performanceApproved = false) where T : Component
    {
        GameObject tmp = (GameObject)ClassUtils.Instantiate(Resources.Load(path), performanceApproved);
        tmp.transform.parent = parent;
		tmp.transform.localScale = Vector3.one;
        tmp.transform.localPosition = Vector3.zero;
        // GetComponent gives null if the loaded object has no T component.
        return tmp.GetComponent<T>();
    }

    public virtual void Dealloc()
    {
    }

    public GameObject createPrefab(GameObject prefab)
    {
        return (GameObject)ClassUtils.Instantiate(prefab);
    }

	public GameObject createPrefab(GameObject prefab, GameObject parent)
	{
		return NGUITools.AddChild(parent, prefab);
	}

    public Transform createPrefab(Transform prefab, Transform parent)
    {
        Transform ret = (Transform)ClassUtils.Instantiate (prefab);
		ret.parent = parent.transform;
		ret.localPosition = Vector3.zero;
		ret.localScale = Vector3.one;
		return ret;
    }
    
	/// <summary>
	/// Index 2 or below gives 1 (negatives included), 3–4 gives 2, 5–6 gives 3, 7–8 gives 4, 9–12
	/// gives 5, and anything above 12 gives 0. Example: index 10 returns 5.
	/// </summary>
	public int weaponQuarterByIndex(int index)
    {
        if (index <= 2) return 1;
        if (index <= 4) return 2;
        if (index <= 6) return 3;
        if (index <= 8) return 4;
		if (index <= 12) return 5;
        else return 0;
    }

}
