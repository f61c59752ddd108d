/*
 * Wanders at random: about once a second it picks a new point in the unit circle, then translates
 * by that point on every physics step.
 */
using UnityEngine;

public class BattleBoss : MonoBehaviour {

	Vector2 _nextPos;
	float _lastTime;
	Transform _transform;
	
	// Use this for initialization
	void Start ()
	{
		_lastTime = Time.time;
		_transform = transform;
	}

	void FixedUpdate()
	{
		if (1f < Time.time-_lastTime)
		{
			_nextPos = Random.insideUnitCircle;
			_lastTime = Time.time;
		}

		_transform.Translate(_nextPos);
	}
}
