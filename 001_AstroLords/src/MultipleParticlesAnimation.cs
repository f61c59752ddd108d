/*
 * Turns emission on or off for every listed particle system when EnableEmissionAnimatior crosses
 * zero, so one float can drive several systems.
 */
using UnityEngine;

public class MultipleParticlesAnimation : MonoBehaviour {
	[SerializeField]
	private ParticleSystem[] _particles;
 	public float EnableEmissionAnimatior;
	private float prevEnableEmissionAnimatior;
	
	void Awake () {
		// Emission starts off and the previous value starts at zero, so the first positive value
		// switches it on.
		prevEnableEmissionAnimatior = 0;
		SetEnabled(false);
	}
	
	void Update () {
		if(prevEnableEmissionAnimatior <= 0 && EnableEmissionAnimatior > 0){
			SetEnabled(true);
		}
		if(prevEnableEmissionAnimatior > 0 && EnableEmissionAnimatior <= 0){
			SetEnabled(false);
		}
		prevEnableEmissionAnimatior = EnableEmissionAnimatior;
	}
	
	void SetEnabled (bool enabled) {
		foreach (ParticleSystem particleSystem in _particles) {
			if (particleSystem != null) {
				particleSystem.enableEmission = enabled;
			}
		}
	}
}
