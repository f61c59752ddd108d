/*
 * Places the generals on a circle around this object and turns the view between them. Start spaces
 * each general at an equal angle on a circle whose radius is half this object's local z distance,
 * facing -z. Clicking the left or right button starts a Rotation coroutine that turns this object
 * about y by one slot.
 */
using UnityEngine;
using System.Collections;

public class generals_Camera : MonoBehaviour {
	public Transform look_at;
	public Transform[] generals;
	[SerializeField]
	private UIEventListener _general_left;
	[SerializeField]
	private UIEventListener _general_right;


	// Use this for initialization
	void Start () {
		_general_left.onClick += Rotate;
		_general_right.onClick += Rotate;
		// Example: a local z of -10 gives a radius of 5.
		float r = Mathf.Abs(transform.localPosition.z) / 2f;
		float angle = Mathf.PI;

		foreach (Transform general in generals) {
		// The angle starts at pi and is increased before use. With 4 generals they sit at 1.5pi,
		// 2pi, 2.5pi and 3pi, which gives offsets (-r,0), (0,r), (r,0) and (0,-r) in x and z.
		angle += 2 * Mathf.PI / generals.Length;
				
		print (r);
			float x = transform.position.x + r * Mathf.Sin(angle); 
		float y = transform.position.z + r * Mathf.Cos(angle); 
				
		// The offsets are added to this object's world position and written to each general's
		// localPosition.
		general.localPosition = new Vector3(x, transform.position.y, y);
			// Every general faces world -z, whatever its place on the circle.
			general.LookAt (general.position + new Vector3 (0, 0, -1f));
		}
	}
	
	// Update is called once per frame
	void Update () {
		foreach (Transform general in generals) {
			Debug.DrawLine (general.position, transform.position + new Vector3(0, 0, -2), Color.red);
			print(Vector3.Distance(general.position, transform.position));
		}
	}

	private void Rotate(GameObject sender) {

		if (sender.name == "btn_left") {
			// Names other than btn_left and btn_right start no rotation. Each click starts another
			// coroutine, and concurrent ones each add their own turning.
			StartCoroutine(Rotation(-0.5f));
		}
		else if (sender.name == "btn_right") {
			StartCoroutine(Rotation(0.5f));
		}
	}

	private IEnumerator Rotation(float speed) {
		float angle = 0;
		// Each turn steps 0.5 degrees per fixed update until one slot, 360/n degrees, is reached; 4
		// characters take 180 steps.
		while(angle < 360 / generals.Length) {
			transform.Rotate(new Vector3(0, speed, 0));
			foreach (Transform general in generals) {
				float distance = Vector3.Distance(general.localPosition, new Vector3(transform.localPosition.x, look_at.localPosition.y, look_at.localPosition.z));
					general.LookAt (general.position + new Vector3(0, 0, -1f));
			}
			// Abs lets both directions count toward the same slot limit.
			angle += Mathf.Abs(speed);
			yield return new WaitForFixedUpdate();
		}
	}
}
