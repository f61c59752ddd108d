/*
 * Nuke effect that grows its spheres in fixed radius steps spaced _delay milliseconds apart, then
 * returns itself to the pool. OnInit works out each step's radius and start time from the Init
 * values. Activate starts the clock and gives each sphere a random spin. Update applies each step
 * once its time has passed, while spinning and slowly shrinking the spheres.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public sealed class MegaNuke : Nuke
{
	private const int defaultRadius = 3;

	[SerializeField]
	private Transform[] _explosionSpheres;
	[SerializeField]
	private Color[] _explosionColors;

	private List<float> _radiuses;
	private List<float> _times;
	private float _timeToLive;
	private float _startTime;
	private byte _state;

	private float[] _explosionRotations;

	private bool _isDestroying;

	public MegaNuke()
	{
	}

	protected override void OnInit()
	{
		// Step size: a resize speed of 0.5 and a value of 20 give 10.
		int radiusInc = Mathf.RoundToInt(_resizeSpeed * _value);
		_radiuses = new List<float>();
		_times = new List<float>();

		int radius = radiusInc;
		int time = 0;

		// A step of zero or less would never reach _radius, so setup stops here with empty lists.
		if (radiusInc <= 0) {
			Debug.LogError("MegaNuke.OnInit() error - radiusInc=0");
			return;
		}
		// Adds steps until the next radius reaches _radius: a step of 10 and a _radius of 35 give
		// radii 10, 20 and 30 at times 0, d and 2d, with a lifetime of 3d.
		do
		{
			_radiuses.Add(radius);
			radius += radiusInc;

			_times.Add(time);
			time += _delay;

			_timeToLive = time;
		} while (radius < _radius);

		_isDestroying = false;

		_explosionSpheres.ForEach((explosion) => {
			explosion.localScale = Vector3.zero;
		});
	}

	public override void Activate()
	{
		base.Activate();

		_startTime = Time.time;
		_state = 0;

		_explosionRotations = new float[ _explosionSpheres.Length ];
		for( int i=0; i<_explosionSpheres.Length; ++i )
		{
			_explosionRotations[i] = UnityEngine.Random.value * 60.0f;
		}

		if (_explosionColors.Length > 0) {
			SetMaterialColor(_explosionColors[0]);
		}
	}

	private void Update()
	{
		for( int i=0; i<_explosionSpheres.Length; ++i )
		{
			_explosionSpheres[i].Rotate(0, _explosionRotations[i] * Time.deltaTime, 0);
			// Shrinks each sphere by about 5 percent of its scale per second.
			_explosionSpheres[i].localScale -= _explosionSpheres[i].localScale * 0.05F * Time.deltaTime;
		}

		if (_isDestroying)
		{
			return;
		}

		// Once all steps are applied, wait out the lifetime and then pool; _isDestroying keeps the
		// coroutine from starting twice.
		if (_state == _radiuses.Count)
		{
			if( ((Time.time - _startTime) * 1000) > _timeToLive )
			{
				_isDestroying = true;
				StartCoroutine(DestroyCoroutine());
			}
			return;
		}

		// Elapsed seconds are turned into milliseconds to match _times and _delay.
		if( ((Time.time - _startTime) * 1000) > _times[_state] )
		{
			_explosionSpheres.ForEach((explosion) => {
				// Scale is the radius over defaultRadius, so a radius of 30 gives scale 10.
				explosion.localScale = Vector3.one * _radiuses[_state] / defaultRadius;
			});
			_state++;
		}
	}

	private IEnumerator DestroyCoroutine()
	{
		// Waits one frame before going back to the pool.
		yield return null;
		Pool.Instance.Push(this);
	}

	private void SetMaterialColor(Color clr)
	{
	}
}
