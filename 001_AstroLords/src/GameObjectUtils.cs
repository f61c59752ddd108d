/*
 * Static and extension helpers over Unity's transform hierarchy: lookups among children by name,
 * substring or component, activity and layer changes, shader, texture and color changes, and
 * setters for single axes of position, rotation and scale. The recursive helpers walk children
 * depth first, and most of them handle a node's descendants before the node itself, so collected
 * lists come out children-first. Exact name lookups compare case-insensitively, and the
 * findInactive flag decides whether inactive children and everything under them are searched. The
 * class keeps no state; each call works only on what is passed in, except
 * findGameObjectsWithLayer, which scans the whole scene, and the screen-position helpers, which
 * read the screen size and a camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public static class GameObjectUtils
{
    /// <summary>
    /// Looks only at direct children, not deeper descendants, and returns the first whose name
    /// matches by case-insensitive ordinal comparison; null when none matches or there are no
    /// children.
    /// </summary>
    public static GameObject childByName(this GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.gameObject.name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return child.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Transform counterpart of the lookup above with the same rules: direct children only, first
    /// case-insensitive match, null otherwise.
    /// </summary>
    public static Transform childByName(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.gameObject.name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// Смена состояния на активное у игрового объекта.
    /// </summary>
    /// <param name="activeGameObject">Активный игровой объект</param>
    /// <param name="isActive">Состояние</param>
    public static void setActive(this Transform activeGameObject, bool isActive)
    {
        // The bool conversion of a Unity object is false both for null and for a destroyed object,
        // so either case is silently ignored instead of throwing.
        if (!activeGameObject) return;
        activeGameObject.gameObject.SetActive(isActive);
    }

    /// <summary> Устанавливает активность игрового объекта с проверкой на null. </summary>
    public static void setActive(this GameObject activeObject, bool active)
    {
        if (!activeObject) return;
        activeObject.SetActive(active);
    }

    /// <summary> Устанавливает активность игрового объекта MonoBehaviour с проверкой на null.</summary>
    public static void setActive(this MonoBehaviour activeObject, bool active)
    {
        // Changes the whole game object the component sits on, not the component's enabled flag.
        if (!activeObject) return;
        activeObject.gameObject.SetActive(active);
    }

    /// <summary>
    /// Смена состояния на активное у игрового объекта с его потомками.
    /// </summary>
    /// <param name="activeGameObject">Активный игровой объект</param>
    /// <param name="isActive">Состояние</param>
    public static void setActiveRecursevly(Transform activeGameObject, bool isActive)
    {
        if (!activeGameObject) return;

        // Each descendant gets its own active flag set explicitly, so after a false call the
        // children stay inactive even if the parent alone is later reactivated.
        activeGameObject.gameObject.SetActive(isActive);
        foreach (Transform child in activeGameObject)
        {
            setActiveRecursevly(child, isActive);
        }
    }


    /// <summary>
    /// Задает layer с его потомками.
    /// </summary>
    /// <param name="activeGameObject">Активный игровой объект</param>
    /// <param name="layer">Новый layer</param>
    public static void setLayerRecursevly(this GameObject activeGameObject, int layer)
    {
        // Null or destroyed roots are skipped; every descendant receives the same layer number,
        // whatever layer it had before.
        if (!activeGameObject) return;

        activeGameObject.layer = layer;
        foreach (Transform child in activeGameObject.transform)
        {
            setLayerRecursevly(child.gameObject, layer);
        }
    }


    /// <summary>
    /// Смена состояния на активное у игрового объекта с его потомками.
    /// </summary>
    /// <param name="activeObject">Активный игровой объект</param>
    /// <param name="isActive">Состояние</param>
    public static void setActiveRecursevly(GameObject activeObject, bool isActive)
    {
        // Unity's overloaded equality also treats a destroyed object as null here; descendants are
        // handled through the Transform overload.
        if (null == activeObject) return;

        activeObject.SetActive(isActive);
        foreach (Transform child in activeObject.transform)
        {
            setActiveRecursevly(child, isActive);
        }
    }

    /// <summary>
    /// Смена шейдера у игрового объекта.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="shader">Новый шейдер.</param>
    public static void setShader(Transform gameObject, Shader shader)
    {
        // Children are processed before the node itself, so a node without a renderer still has
        // its whole subtree updated.
        foreach (Transform child in gameObject)
        {
            setShader(child, shader);
        }

        // Objects lacking a renderer, a material or a current shader are left as they are; the
        // check comes after the recursion, so it never stops the descent.
        if (null == gameObject.renderer ||
            null == gameObject.renderer.material ||
            null == gameObject.renderer.material.shader) return;

        gameObject.renderer.material.shader = shader;
    }

    /// <summary>
    /// Смена шейдера у игрового объекта.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="shader">Новый шейдер.</param>
    public static void setShader(GameObject gameObject, Shader shader)
    {
        // Same children-first walk as the Transform overload; only the root is handled as a
        // GameObject, everything below goes through the Transform version.
        foreach (Transform child in gameObject.transform)
        {
            setShader(child, shader);
        }

        if (null == gameObject.renderer ||
            null == gameObject.renderer.material ||
            null == gameObject.renderer.material.shader) return;

        gameObject.renderer.material.shader = shader;
    }

    /// <summary>
    /// Смена шейдера у игрового объекта для выбранного layer.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="shader">Новый шейдер.</param>
    /// <param name="layer">Выбранный layer.</param>
    public static void setShaderForLayer(GameObject gameObject, Shader shader, int layer)
    {
        foreach (Transform child in gameObject.transform)
        {
            setShaderForLayer(child, shader, layer);
        }

        // The layer test applies to each object on its own, not to subtrees: a child on the
        // matching layer is changed even when its parent is on another layer.
        if (null == gameObject.renderer ||
            null == gameObject.renderer.material ||
            null == gameObject.renderer.material.shader || 
            gameObject.layer != layer) return;

        gameObject.renderer.material.shader = shader;
    }

    /// <summary>
    /// Смена шейдера у игрового объекта для выбранного layer.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="shader">Новый шейдер.</param>
    /// <param name="layer">Выбранный layer.</param>
    public static void setShaderForLayer(Transform gameObject, Shader shader, int layer)
    {
        foreach (Transform child in gameObject)
        {
            setShaderForLayer(child, shader, layer);
        }

        if (null == gameObject.renderer ||
            null == gameObject.renderer.material ||
            null == gameObject.renderer.material.shader ||
            gameObject.gameObject.layer != layer) return;

        gameObject.renderer.material.shader = shader;
    }

    /// <summary>
    /// Смещает игровой объект по оси x.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="x">Смещение по x.</param>
    public static void offsetByX(GameObject gameObject, float x)
    {
        // Shifts the world-space position, so the move does not depend on the parent's transform;
        // y and z stay as they were.
        Vector3 pos = gameObject.transform.position;
        pos.x += x;
        gameObject.transform.position = pos;
    }

    /// <summary>
    /// Смещает игровой объект по оси z.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="z">Смещение по z.</param>
    public static void offsetByZ(GameObject gameObject, float z)
    {
        // Shifts world z only, keeping x and y.
        Vector3 pos = gameObject.transform.position;
        pos.z += z;
        gameObject.transform.position = pos;
    }

    /// <summary>
    /// Позиционирует игровой объект по оси x.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="x">Новая позиция по x.</param>
    public static void setXPosition(GameObject gameObject, float x)
    {
        // Sets world x outright rather than adding to it; the Transform overload further down does
        // the same.
        Vector3 pos = gameObject.transform.position;
        pos.x = x;
        gameObject.transform.position = pos;
    }

    /// <summary>
    /// Позиционирует игровой объект по оси y локально. 
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="y">Новая позиция по y.</param>
    public static void setLocalYPosition(this GameObject gameObject, float y)
    {
        // Of the local-position setters, only this one checks its argument for null; the others
        // use it directly.
        if (gameObject == null) return;
        Vector3 pos = gameObject.transform.localPosition;
        pos.y = y;
        gameObject.transform.localPosition = pos;
    }

    /// <summary>
    /// Позиционирует игровой объект по оси y локально.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="y">Новая позиция по y.</param>
    public static void setLocalYPosition(this Transform gameObject, float y)
    {
        Vector3 pos = gameObject.localPosition;
        pos.y = y;
        gameObject.localPosition = pos;
    }

    /// <summary>
    /// Replaces local z only, keeping local x and y.
    /// </summary>
    public static void setLocalZPosition(this Transform gameObject, float z)
    {
        Vector3 pos = gameObject.localPosition;
        pos.z = z;
        gameObject.localPosition = pos;
    }

    public static void setLocalZPosition(this GameObject gameObject, float z)
    {
        Vector3 pos = gameObject.transform.localPosition;
        pos.z = z;
        gameObject.transform.localPosition = pos;
    }

    /// <summary>
    /// Sets world y, keeping world x and z.
    /// </summary>
    public static void setYPosition(GameObject gameObject, float y)
    {
        Vector3 pos = gameObject.transform.position;
        pos.y = y;
        gameObject.transform.position = pos;
    }

    public static void setYPosition(Transform gameObject, float y)
    {
        Vector3 pos = gameObject.position;
        pos.y = y;
        gameObject.position = pos;
    }

    /// <summary>
    /// Sets local x, keeping local y and z.
    /// </summary>
    public static void setLocalXPosition(GameObject gameObject, float x)
    {
        Vector3 pos = gameObject.transform.localPosition;
        pos.x = x;
        gameObject.transform.localPosition = pos;
    }

    public static void setLocalXPosition(Transform gameObject, float x)
    {
        Vector3 pos = gameObject.localPosition;
        pos.x = x;
        gameObject.localPosition = pos;
    }

    public static void setZPosition(GameObject gameObject, float z)
    {
        Vector3 pos = gameObject.transform.position;
        pos.z = z;
        gameObject.transform.position = pos;
    }

    public static void setXPosition(Transform transform, float x)
    {
        Vector3 pos = transform.position;
        pos.x = x;
        transform.position = pos;
    }

    /// <summary>
    /// Combines the object's localScale with the result computed for its parent, recursing up to
    /// the root, so every ancestor's scale is included; rotations are not taken into account.
    /// </summary>
    public static Vector3 getScaleByObject(Transform transform)
    {
        Vector3 result = transform.localScale;
        if (null != transform.parent)
        {
            result = VectorUtils.mulVectors(result, getScaleByObject(transform.parent));
		}
		
		return result;
    }

    /// <summary>
    /// Checks only direct children, in hierarchy order, and returns the first component found; the
    /// transform itself is not inspected, and null comes back when no child has one.
    /// </summary>
    public static T getComponentInChilds<T>(Transform transform) where T : Component
    {
        T component = null;
        foreach (Transform child in transform)
        {
            component = child.GetComponent<T>();
            if (null != component)
            {
                break;
            }
        }

        return component;
    }

    /// <summary>
    /// Depth-first search: each child is checked, then its whole subtree, before the next sibling;
    /// the starting transform itself is never checked.
    /// </summary>
    public static T getRecursiveComponentInChilds<T>(Transform transform) where T : Component
    {
        T component = null;
        foreach (Transform child in transform)
        {
            component = child.GetComponent<T>();
            if (null != component)
            {
                return component;
            }

            component = getRecursiveComponentInChilds<T>(child);
            if (component != null)
            {
                return component;
            }
        }

        return component;
    }

    /// <summary>
    /// Direct children only; the list follows child order and is empty, never null, when nothing
    /// matches.
    /// </summary>
    public static List<T> getComponentsInChilds<T>(this Transform transform) where T : Component
    {
        List<T> component = new List<T>();
        foreach (Transform child in transform)
        {
            if (null == child.GetComponent<T>())
            {
                continue;
            }

            component.Add(child.GetComponent<T>());
        }

        return component;
    }

    /// <summary>
    /// Descendants of each child are appended before the child, so for root &gt; A &gt; B with T on
    /// both A and B the result is [B, A]. A null transform yields an empty list, and the root's own
    /// component is never included.
    /// </summary>
    public static List<T> getRecursiveComponentsInChilds<T>(Transform transform) where T : Component
    {
        List<T> components = new List<T>();

        if (null == transform)
        {
            return components;
        }

        foreach (Transform child in transform)
        {
            getRecursiveComponentsInChilds<T>(child, ref components);

            if (null == child.GetComponent<T>())
            {
                continue;
            }

            components.Add(child.GetComponent<T>());
        }

        return components;
    }

    public static List<T> getRecursiveComponentsInChilds<T>(Transform transform, ref List<T> result) where T : Component
    {
        // A null list from the caller is replaced with a new one; otherwise results are appended
        // to the supplied list, which is also returned.
        result = result == null ? new List<T>() : result;

        foreach (Transform child in transform)
        {
            getRecursiveComponentsInChilds<T>(child, ref result);

            if (null == child.GetComponent<T>())
            {
                continue;
            }

            result.Add(child.GetComponent<T>());
        }

        return result;
    }

    public static Camera findCameraByObject(Transform transform)
    {
        Camera cam = null;

        Transform parent = transform;
        // Walks up from the object itself through its ancestors until one carries a camera or the
        // chain runs out.
        for(;
            parent && parent.camera == null;
            parent = parent.parent)
        {
        }

        // A non-null parent after the loop means a camera was found; otherwise cam stays null.
        if (parent && parent.camera != null)
        {
            cam = parent.camera;
        }

        // With no camera anywhere in the ancestor chain, the scene's main camera is used.
        return cam == null ? Camera.main : cam;
    }

    public static List<GameObject> findGameObjectsWithLayer(int layer)
    {
        List<GameObject> res = new List<GameObject>();

        // Scans every game object in the scene; layer is compared as a plain layer index, not as a
        // bit mask.
        GameObject[] objects = (GameObject[])Component.FindSceneObjectsOfType(typeof(GameObject));

        for (int i = 0; i < objects.Length; i++)
            if (objects[i].layer == layer)
                res.Add(objects[i]);

        return res;
    }

    public static void updatePositionByObject(Transform positionedObject, float percentX, float percentY)
    {
        // Moves the object to the world point computed below, which keeps its current z.
        positionedObject.position = getPositionByObject(positionedObject, percentX, percentY);
    }

    public static Vector3 getPositionByObject(Transform positionedObject, float percentX, float percentY)
    {
        Vector3 result = positionedObject.position;
        Camera cam = findCameraByObject(positionedObject);

        // The longer screen side serves as width and the shorter as height, so the percentages
        // refer to landscape dimensions whatever the orientation. Example: a 480x800 screen gives
        // fWidth 800 and fHeight 480; percentX 0.5 and percentY 0.25 give the screen point (400,
        // 120).
        float fWidth = Math.Max(Screen.width, Screen.height);
        float fHeight = Math.Min(Screen.width, Screen.height);

        result.x = fWidth * percentX;
        result.y = fHeight * percentY;
        result.z = 0;
        // Converts from screen to world with z set to 0, then restores the object's own z, so only
        // x and y change.
        result = cam.ScreenToWorldPoint(result);
        result.z = positionedObject.position.z;

        return result;
    }

    public static void deleteChilds(Transform parent)
    {
        // Children are collected first and destroyed afterwards, so the hierarchy is not altered
        // while the transform is being enumerated.
        List<GameObject> toDestroy = new List<GameObject>();
        foreach (Transform child in parent)
        {
            // Any legacy Animation on the child is stopped before the child is destroyed.
            if (null != child.gameObject.animation)
            {
                child.gameObject.animation.Stop();
			}
			
            toDestroy.Add(child.gameObject);
        }

        // DestroyImmediate removes each child at once rather than at the end of the frame.
        foreach (GameObject toDestroyGO in toDestroy)
            GameObject.DestroyImmediate(toDestroyGO);
    }

    public static GameObject[] recursiveChildsContainsName(this GameObject parent, string name, bool findInactive = false)
    {
        List<GameObject> results = new List<GameObject>();

        foreach (Transform child in parent.transform)
        {
            // Unless findInactive is set, an inactive child is skipped along with its whole
            // subtree, even if active objects below it would match.
            if(!findInactive && !child.gameObject.activeSelf) continue;
            
            results.AddRange(recursiveChildsContainsName(child.gameObject, name, findInactive));
        }

        // The parent's name is lowercased and tested for containing name as it was passed. The
        // root is tested whatever its own active state, and it is added after its descendants.
        if (parent.name.ToLower().Contains(name))
        {
            results.Add(parent);
        }

        return results.ToArray();
    }

    /// <summary>
    /// Substring match on direct children only, lowercasing each child's name; inactive children
    /// are left out unless findInactive is true.
    /// </summary>
    public static GameObject[] childsContainsName(GameObject parent, string name, bool findInactive = false)
    {
        List<GameObject> results = new List<GameObject>();

        foreach (Transform child in parent.transform)
        {
            if (!findInactive && !child.gameObject.activeSelf) continue;
            if (!child.name.ToLower().Contains(name)) continue;
                
            results.Add(child.gameObject);
        }

        return results.ToArray();
    }

    /// <summary>
    /// Returns the first direct child that passes the same active and substring tests as above, or
    /// null; parent.transform is the parent itself.
    /// </summary>
    public static Transform childContainsName(Transform parent, string name, bool findInactive = false)
    {
        foreach (Transform child in parent.transform)
        {
            if (!findInactive && !child.gameObject.activeSelf) continue;
            if (!child.name.ToLower().Contains(name)) continue;

            return child;
        }

        return null;
    }

    /// <summary>
    /// Searches descendants before the node itself, so if both the parent and one of its children
    /// have the name, the child is returned. Inactive children prune their subtrees unless
    /// findInactive is set; the starting object can match whatever its own active state.
    /// </summary>
    public static GameObject recursiveChildByName(this GameObject parent, string name, bool findInactive = false)
    {
        GameObject toReturn = null;
        foreach (Transform child in parent.transform)
        {
            if (!findInactive && !child.gameObject.activeSelf) continue;
            toReturn = recursiveChildByName(child.gameObject, name, findInactive);
			
            if (null != toReturn)
			{
				return toReturn;
			}
        }

        // Reached only when no descendant matched; the comparison is ordinal and ignores case.
        if (parent.name.Equals(name, StringComparison.OrdinalIgnoreCase))
            return parent;

        return toReturn;
    }

    /// <summary>
    /// Transform version with the same search order and rules.
    /// </summary>
    public static Transform recursiveChildByName(this Transform parent, string name, bool findInactive = false)
    {
        Transform toReturn = null;
        foreach (Transform child in parent)
        {
            if (!findInactive && !child.gameObject.activeSelf) continue;
            toReturn = recursiveChildByName(child, name, findInactive);
			
            if (null != toReturn)
			{
				return toReturn;
			}
        }

        if (parent.name.Equals(name, StringComparison.OrdinalIgnoreCase))
            return parent;

        return toReturn;
    }

    /// <summary>
    /// Returns the first active direct child in hierarchy order, or simply the first child when
    /// findInactive is true; null when there is none.
    /// </summary>
    public static GameObject firstChildInObject(GameObject gameObject, bool findInactive = false)
    {
        foreach (Transform child in gameObject.transform)
        {
            if (!findInactive && !child.gameObject.activeSelf) continue;
            return child.gameObject;
        }

        return null;
    }

    public static Transform firstChildInObject(Transform gameObject, bool findInactive = false)
    {
        foreach (Transform child in gameObject)
        {
            if (!findInactive && !child.gameObject.activeSelf) continue;
            return child;
        }

        return null;
    }

    /// <summary>
    /// Collects every exact, case-insensitive match in children-first order: descendants first, the
    /// parent last.
    /// </summary>
    public static GameObject[] recursiveChildsByName(GameObject parent, string name, bool findInactive = false)
    {
        List<GameObject> results = new List<GameObject>();

        foreach (Transform child in parent.transform)
        {
            if (!findInactive && !child.gameObject.activeSelf) continue;
            results.AddRange(recursiveChildsByName(child.gameObject, name, findInactive));
        }

        if (parent.name.Equals(name, StringComparison.OrdinalIgnoreCase))
        {
            results.Add(parent);
        }

        return results.ToArray();
    }

    public static string globalChildName(this GameObject child)
    {
        return globalChildName(child.transform);
    }

    /// <summary>
    /// Builds a dot-separated path by recursing up to the root. Example: Button under Panel under
    /// Root gives "Root.Panel.Button"; an object without a parent returns just its own name.
    /// </summary>
    public static string globalChildName(this Transform child)
    {
        if (null == child.parent)
            return child.name;

        return globalChildName(child.transform.parent) + "." + child.name;
    }

    /// <summary>
    /// There is no findInactive flag here: inactive direct children are always ignored.
    /// </summary>
    public static GameObject[] childsByName(GameObject parent, string name)
    {
        List<GameObject> results = new List<GameObject>();

        foreach (Transform child in parent.transform)
        {
            if (!child.gameObject.activeSelf || !child.name.Equals(name, StringComparison.OrdinalIgnoreCase)) continue;
            results.Add(child.gameObject);
        }

        return results.ToArray();
    }

    public static void setLocalZRotate(Transform child, float z)
    {
        // Keeps the current x and y Euler angles as Unity reports them and replaces only z.
        child.localEulerAngles = new Vector3(child.localEulerAngles.x, child.localEulerAngles.y, z);
    }

    public static void setLocalXRotate(Transform child, float x)
    {
        child.localEulerAngles = new Vector3(x, child.localEulerAngles.y, child.localEulerAngles.z);
    }

    /// <summary>
    /// Recurses into every descendant first, then sets the main texture on the object's material if
    /// it has a renderer; objects without one are skipped, but their children are still handled.
    /// </summary>
    public static void setTexture(GameObject gameObject, Texture texture)
    {
        foreach (Transform child in gameObject.transform)
        {
            setTexture(child.gameObject, texture);
        }

        if (null == gameObject.renderer)
            return;

        gameObject.renderer.material.mainTexture = texture;
    }

    public static void setTexture(GameObject gameObject, Texture texture, string[] exceptNames)
    {
        foreach (Transform child in gameObject.transform)
        {
            setTexture(child.gameObject, texture, exceptNames);
        }

        if (null == gameObject.renderer)
            return;

        // A material whose name equals any entry of exceptNames, ignoring case, keeps its texture;
        // the object's children were already processed on their own.
        foreach (string to in exceptNames)
        {
            if (gameObject.renderer.material.name.Equals(to, StringComparison.OrdinalIgnoreCase))
                return;
        }
	

        gameObject.renderer.material.mainTexture = texture;
    }

    /// <summary>
    /// Задает альфу (прозрачность) на игровом объекте и его детях.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="alpha">Прозрачность.</param>
    public static void setAlpha(GameObject gameObject, float alpha)
    {
        // An inactive object ends the walk here, so its whole subtree is left unchanged, active
        // children included.
        if (!gameObject.activeSelf) return;
        foreach (Transform child in gameObject.transform)
        {
            setAlpha(child.gameObject, alpha);
        }

        // A renderer takes priority: when one is present, a guiTexture on the same object is never
        // touched, even if the material has no _Color property.
        if (null != gameObject.renderer)
        {
            if(!gameObject.renderer.material.HasProperty("_Color"))
            {
                return;
            }

            Color _color = gameObject.renderer.material.color;
            _color.a = alpha;
            gameObject.renderer.material.color = _color;
            return;
        }

        if (null != gameObject.guiTexture)
        {
            Color _color = gameObject.guiTexture.color;
            _color.a = alpha;
            gameObject.guiTexture.color = _color;
            return;
        }
    }

    /// <summary>
    /// Возвращает цвет объекта.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    public static Color getColor(GameObject gameObject)
    {
        // Black is the fallback for an inactive object, for a renderer whose material lacks
        // _Color, and for an object with neither a renderer nor a guiTexture. Children are not
        // consulted.
        if (!gameObject.activeSelf) return Color.black;

        if (null != gameObject.renderer)
        {
            if (!gameObject.renderer.material.HasProperty("_Color"))
                return Color.black;
            return gameObject.renderer.material.color;
        }

        if (null != gameObject.guiTexture)
        {
            return gameObject.guiTexture.color;
        }

        return Color.black;
    }

    /// <summary>
    /// Задает цвет для объекта и его детей.
    /// </summary>
    /// <param name="gameObject">Игровой объект.</param>
    /// <param name="color">Цвет.</param>
    public static void setColor(GameObject gameObject, Color color)
    {
        // Same traversal and precedence as setAlpha, but the whole color, alpha included, is
        // replaced.
        if (!gameObject.activeSelf) return;

        foreach (Transform child in gameObject.transform)
        {
            setColor(child.gameObject, color);
        }

        if (null != gameObject.renderer)
        {
            if (!gameObject.renderer.material.HasProperty("_Color")) return;
            gameObject.renderer.material.color = color;
            return;
        }

        if (null != gameObject.guiTexture)
        {
            gameObject.guiTexture.color = color;
            return;
        }
    }

    /// <summary>
    /// Задает X размер скейла для объекта.
    /// </summary>
    /// <param name="scaleObject">Объект.</param>
    /// <param name="xScale">Размер.</param>
    public static void setXScale(this GameObject scaleObject, float xScale)
    {
        // Replaces only the x component of localScale, keeping y and z.
        scaleObject.transform.localScale = new Vector3(xScale, scaleObject.transform.localScale.y, scaleObject.transform.localScale.z);
    }

    public static void setXScale(this Transform scaleTransform, float xScale)
    {
        scaleTransform.localScale = new Vector3(xScale, scaleTransform.localScale.y, scaleTransform.localScale.z);
    }

    public static void setYScale(this Transform scaleTransform, float yScale)
    {
        scaleTransform.localScale = new Vector3(scaleTransform.localScale.x, yScale, scaleTransform.localScale.z);
    }

    public static void setYScale(this GameObject scaleObject, float yScale)
    {
        scaleObject.transform.localScale = new Vector3(scaleObject.transform.localScale.x, yScale, scaleObject.transform.localScale.z);
    }

    public static void setZScale(Transform scaleTransform, float zScale)
    {
        scaleTransform.localScale = new Vector3(scaleTransform.localScale.x, scaleTransform.localScale.y, zScale);
    }

    /// <summary>
    /// Multiplies the current local x scale by the factor, keeping y and z. Example: localScale (2,
    /// 1, 1) with 1.5 becomes (3, 1, 1).
    /// </summary>
    public static void setMulXScale(GameObject scaleObject, float xScale)
    {
        scaleObject.transform.localScale = new Vector3(xScale * scaleObject.transform.localScale.x, scaleObject.transform.localScale.y, scaleObject.transform.localScale.z);
    }
    /// <summary>
    /// Задает размер скейла для объекта.
    /// </summary>
    /// <param name="scaleObject">Игровой объект.</param>
    /// <param name="scale">Размер.</param>
    public static void setScale(this GameObject scaleObject, float scale)
    {
        // All three axes get the same value, whatever the previous proportions were.
        scaleObject.transform.localScale = new Vector3(scale, scale, scale);
    }

    public static void setScale(this GameObject scaleObject, Vector3 scale)
    {
        scaleObject.transform.localScale = scale;
    }


    public static void setScale(this Transform scaleObject, float scale)
    {
        scaleObject.localScale = new Vector3(scale, scale, scale);
    }
 
    /// <summary>
    /// Умножает размер скейла объекта.
    /// </summary>
    /// <param name="scaleObject">Игровой объект.</param>
    /// <param name="scale">Множитель.</param>
    public static void setMulScale(GameObject scaleObject, float scale)
    {
        // Multiplies each axis of localScale by the same factor, so proportions are kept. Example:
        // (1, 2, 4) with 0.5 becomes (0.5, 1, 2).
        scaleObject.transform.localScale = new Vector3(
            scale * scaleObject.transform.localScale.x,
            scale * scaleObject.transform.localScale.y,
            scale * scaleObject.transform.localScale.z);
    }
}
