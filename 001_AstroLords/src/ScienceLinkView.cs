/*
 * Stretches and rotates a link sprite from start to end. Example: start (0,0), end (0,200) and a
 * default size of 100 give an x scale of 2 and a 90 degree rotation.
 */
using AstroLords.UI.Science;
using AstroLords.Domain;
using UnityEngine;

public class ScienceLinkView : MonoBehaviour {

    [SerializeField] float _defaultSize = 100;

    public void Show(Vector3 start, Vector3 end) {
	    transform.localPosition = start;

	    Vector3 d = end - start;
	    float length = d.magnitude;
	    transform.localScale = new Vector3(length/_defaultSize, 1, 1);
        transform.eulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(d.y, d.x));

	}

}
