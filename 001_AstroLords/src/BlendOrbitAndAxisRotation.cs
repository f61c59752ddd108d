using UnityEngine;

public class BlendOrbitAndAxisRotation : MonoBehaviour {
	
	void Start () {

		// AxisRotation stays on base layer 0. OrbitRotation at weight 0.4 on layer 1 leaves 0.6 of
		// the blend to it.
		animation.Play("AxisRotation");
		
		//Layer defines which animations are going to play together.
		//higher number will have highest importance.
		animation["OrbitRotation"].layer = 1;
		
		animation.Play("OrbitRotation");
		
		//weight will allow you to manually control planet blending.
		animation["OrbitRotation"].weight = 0.4f;
		
		
}

void Update () {
	
}
}
