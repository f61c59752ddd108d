/*
 * On enable, creates a new GameObject with a component of the label's runtime type and copies
 * public fields onto it by reflection. OnDisable destroys that object. ShakeCoroutine can move a
 * given transform back and forth around this object's position.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

public class NoiseText : MonoBehaviour {
    public float xOffset;
    public float yOffset;
    public float delay;
    public float duration;
    bool first = true;

    Transform transformClone;
    /// <summary>
    /// Copies the public fields of the label's runtime type onto a new object. transformClone
    /// holds the new object's transform.
    /// </summary>
    void OnEnable()
    {
        GameObject clone = new GameObject();       
        transformClone = clone.transform;
        var type = gameObject.GetComponent<UILabel>().GetType();
        var comp = clone.AddComponent(type);

        // GetFields() returns only public fields, so properties and non-public state are not
        // copied.
        foreach (FieldInfo f in type.GetFields())
        {
            f.SetValue(comp, f.GetValue((gameObject.GetComponent<UILabel>())));
        }
    }

    void OnDisable()
    {
        // The whole clone object is destroyed, not just its component, so each enable makes a
        // fresh one.
        Destroy(transformClone.gameObject);
    }

    /// <summary>
    /// Places t at +xOffset for duration, then at -xOffset for duration plus delay, with the same
    /// yOffset both times. Positions are read again each step, so t follows this object if it
    /// moves.
    /// </summary>
    IEnumerator ShakeCoroutine(Transform t)
    {
        while (true)
        {
            t.position = gameObject.transform.position + new Vector3(xOffset, yOffset, 0);

            yield return new WaitForSeconds(duration);

            t.position = gameObject.transform.position + new Vector3(-xOffset, yOffset, 0);
            yield return new WaitForSeconds(duration);
            yield return new WaitForSeconds(delay);
        }
    }
}
