/*
 * Moves the comet along local -Z while fading in its particle alpha; after Unity reports it
 * invisible and it passes a height limit, Replay restarts it.
 */
using UnityEngine;

public class Comet : MonoBehaviour {
	
	public ParticleSystem _ComParticle;
	public float EndDist;
	
	private bool OutOfView;
	private float _dist;
	private float _timer;
	private float _lerp;
	private int speed = 1;
	private Vector3 _StartPos, _CurPos;
	private Color _StartColor, _EndColor;
	
	void Start () {
		_StartPos = transform.position;
		_dist = _StartPos.y - EndDist;
		_ComParticle = transform.GetComponent<ParticleSystem>();
		_StartColor = new Color (1f, 1f, 1f, 0f);
		_EndColor = new Color (1f, 1f, 1f, 1f);
		_timer = 0f;
	}
	
	void Update () {
		
		// This is the frame step, not a total: _lerp gains 0.3 per second, finishing the fade in
		// about 3.3 seconds.
		_timer = Time.deltaTime * 0.3f;
		_lerp += _timer;
		
		if (_ComParticle.startColor.a < 1f) {
			_ComParticle.startColor = Color.Lerp (_StartColor, _EndColor, _lerp);
		}
				
		_CurPos = transform.position;
		// Example: start y 10 and EndDist 4 give _dist 6, so the reset happens once |y| exceeds
		// 16.
		if (OutOfView && Mathf.Abs(_CurPos.y) > Mathf.Abs(_StartPos.y) + _dist) {
			
			_ComParticle.startColor = _StartColor;
			Replay ();
			OutOfView = false;
		}
		transform.Translate (new Vector3 (0, 0, -speed * Time.deltaTime));
	}
	
	void OnBecameInvisible() {
		OutOfView = true;
	}
	
	void Replay() {
		transform.position = _StartPos;
		_lerp = 0f;
	}
}
