/*
 * Plays a pop-in and pop-out 3D animation for a GUI panel. On enable it puts the panel and all its
 * children on the "GUIAnim" layer, places cam3D 3 units behind the panel on z, and tweens the
 * panel from a 90° x-rotation and 0.6 scale back to its normal pose over 0.4 s. When the rotation
 * finishes, iTween calls CallChangeToGUI to move everything back to the "GUI" layer. Hide runs the
 * reverse over 0.3 s and then deactivates the object. Deactivating fires OnDisable, which destroys
 * the dimming overlay that OnEnable may have spawned under cam2D.
 */
using UnityEngine;

public class Anim3D : MonoBehaviour {

    public GameObject cam3D;
    public GameObject cam2D;
    public GameObject darker;
    GameObject darker_clone;
    public bool use_darker = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable () {
        CallChangeTo3DGUI();
		// The camera sits 3 units behind the panel on z, so it always frames the panel wherever
		// the panel is placed.
		cam3D.transform.position = this.transform.position + new Vector3(0, 0, -3);
        // Rotation and scale are reset first because RotateFrom and ScaleFrom animate toward the
        // current values. Without the reset, a panel re-enabled during a Hide tween would settle
        // at 90° and 0.6.
        transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		// iTween invokes "CallChangeToGUI" by name on this gameObject when the rotation ends, so
		// renaming that method would silently leave the panel on the animation layer.
		iTween.RotateFrom (this.gameObject, iTween.Hash("x", 90, "time", 0.4,  "oncomplete", "CallChangeToGUI" ,"easetype", "linear"));
		iTween.ScaleFrom (this.gameObject, iTween.Hash("x", 0.6, "y", 0.6, "z", 0.6, "easetype", "linear", "time", 0.4));

        if (use_darker)
        {
	        // The overlay clone takes cam2D's rotation and is parented to cam2D, so it lines up
	        // with the 2D camera view rather than with the rotating panel.
	        darker_clone = ClassUtils.Instantiate(darker, transform.position, cam2D.transform.rotation, false) as GameObject;
	        darker_clone.SetActive(true);
	        darker_clone.SetParent(cam2D);
	        darker_clone.transform.localScale = new Vector3(1f,1f,1f);
	        darker_clone.transform.position =  this.gameObject.transform.position ;
	        Transform darker_tr = darker_clone.GetComponentInChildren<Transform>();
	        // Translate works in the clone's own space, so the 0.1 shift runs along its local
	        // forward axis.
	        darker_clone.transform.Translate(new Vector3(0,0,0.1f));
        }

	}

    void OnDisable()
    {
        if (use_darker)
        {
            // This destroys only the clone made in OnEnable; the darker prefab itself is kept for
            // the next enable.
            Destroy(darker_clone);
        }
    }

    void CallChangeToGUI()
    {
        this.gameObject.layer = LayerMask.NameToLayer("GUI");
        ChangeLayersRecursively(this.transform, "GUI");
    }

    void CallChangeTo3DGUI()
    {
        this.gameObject.layer = LayerMask.NameToLayer("GUIAnim");
        ChangeLayersRecursively(this.transform, "GUIAnim");
    }

    /// <summary>
    /// Only descendants are changed here, so each caller sets the root object's layer itself before
    /// recursing.
    /// </summary>
    void ChangeLayersRecursively(Transform trans, string name)
    {
        foreach (Transform child in trans)
        {
            child.gameObject.layer = LayerMask.NameToLayer(name);
            ChangeLayersRecursively(child, name);
        }
    }

	public void Hide(){
        CallChangeTo3DGUI();
        // "Deactivate" runs by name once the 0.3 s rotation completes; until then the panel stays
        // active.
        iTween.RotateTo (this.gameObject, iTween.Hash("x", 90, "time", 0.3, "easetype", "linear", "oncomplete", "Deactivate"));
        iTween.ScaleTo (this.gameObject, iTween.Hash("x", 0.6, "y", 0.6, "z", 0.6, "easetype", "linear", "time", 0.3));
       
	}

    // for hide on complete
    void Deactivate()
    {
        this.gameObject.SetActive(false);
    }
}
