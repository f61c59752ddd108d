/*
 * Nuke effect with two growth steps, half radius and then full radius, spread over a lifetime
 * worked out from the radius and resize speed; after that it returns to the pool. OnInit computes
 * the steps, Activate starts the clock and spins each sphere at a random rate, and Update applies
 * the steps in order while spinning and slowly shrinking the spheres.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public sealed class MiniMegaNuke : Nuke
{
	private const int explosionsCount = 2;

	[SerializeField]
	private Transform[] _explosionSpheres;
	[SerializeField]
	private Color[] _explosionColors;

	private float[] _radiuses;
	private float[] _times;
	private float _timeToLive;
	private float _startTime;
	private byte _state;

	private float[] _explosionRotations;

	private bool _isDestroying;

	public MiniMegaNuke()
	{
	}

	protected override void OnInit()
	{
		_radiuses = new float[explosionsCount];
		_times = new float[explosionsCount];

		// Lifetime in seconds, compared directly with elapsed Time.time: a radius of 100 and a
		// resize speed of 0.05 give 2.
		_timeToLive = _radius / (_resizeSpeed * 1000);
		_isDestroying = false;

		for (int i = 1; i <= explosionsCount; i++)
		{
			// Integer division, so a radius of 35 gives steps of 17 and 35.
			_radiuses[i-1] = _radius * i / explosionsCount;
			// Step times come out as 0 and half the lifetime.
			_times[i-1] = _timeToLive * i / 2.0f - _timeToLive / 2.0f;
		}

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
		
		SetMaterialColor(_explosionColors[0]);
	}

	private void Update()
	{
		for( int i=0; i<_explosionSpheres.Length; ++i )
		{
			_explosionSpheres[i].Rotate(0, _explosionRotations[i] * Time.deltaTime, 0);
			_explosionSpheres[i].localScale -= _explosionSpheres[i].localScale * 0.05F * Time.deltaTime;
		}

		if(_isDestroying)
		{
			return;
		}

		// After both steps, pool once the lifetime has passed; _isDestroying stops a second
		// coroutine from starting.
		if(_state == explosionsCount)
		{
			if( (Time.time - _startTime) > _timeToLive )
			{
				_isDestroying = true;
				StartCoroutine(DestroyCoroutine());
			}
			
			return;
		}

		if( (Time.time - _startTime) > _times[_state] )
		{
			_explosionSpheres.ForEach((explosion) => {
				// Scale is twice the step radius.
				explosion.localScale = Vector3.one * 2.0f * _radiuses[_state];
			});
			_state++;
		}
	}

	private IEnumerator DestroyCoroutine()
	{
		yield return null;
		Pool.Instance.Push(this);
	}

	private void SetMaterialColor(Color clr)
	{
	}
}
