/*
 * Number whose current value eases toward a target each time Update is called. The step grows with
 * the remaining gap but never drops below a floor.
 */
using UnityEngine;

public class IndissolubleNumber
{
	float _changeSpeed;
	float _currValue;
	float _targetValue;
	float _minDifference;
	
	public IndissolubleNumber(float changeSpeed) : this(changeSpeed, 0f)
	{
	}

	public IndissolubleNumber(float changeSpeed, float initialValue)
	{
		_changeSpeed = changeSpeed;
		_targetValue = initialValue;
		_currValue = initialValue;
		_minDifference = 20f;
	}
	
	public IndissolubleNumber(float changeSpeed, float initialValue, float minSpeed)
	{
		_changeSpeed = changeSpeed;
		_targetValue = initialValue;
		_currValue = initialValue;
		// The floor gap times changeSpeed equals minSpeed, so the slowest rate is minSpeed units
		// per second.
		_minDifference = minSpeed / _changeSpeed;
	}
	
	public void SetTargetValue(float val, bool instant = false)
	{
		_targetValue = val;

		if(instant)
		{
			_currValue = _targetValue;
		}
	}

	public int IntValue
	{
		get { return Mathf.RoundToInt(_currValue); }
	}
	public int IntTargetValue
	{
		get { return Mathf.RoundToInt(_targetValue); }
	}
	public float FloatValue
	{
		get { return _currValue; }
	}
	
	public bool IsChanging
	{
		get { return Mathf.Abs(_currValue - _targetValue) > float.Epsilon; }
	}
	
	public void Update()
	{
		// Example: speed 5, dt 0.02 and a gap of 100 give a step of 10; once the gap is under the
		// default floor of 20, the step stays at 2.
		float delta = Time.deltaTime * _changeSpeed * 
			Mathf.Max(_minDifference, Mathf.Abs(_targetValue - _currValue));


		if(Mathf.Abs(_targetValue - _currValue) < delta)
		{
			_currValue = _targetValue;
		}
		else
		{
			_currValue += delta * Mathf.Sign(_targetValue - _currValue);
		}
	}
}
