/*
 * Base for pooled nuke effects. Init places the effect, stores the radius, resize speed, value and
 * delay, and only then calls the OnInit hook, so subclasses can build their timing from those
 * fields.
 */
using UnityEngine;

public abstract class Nuke : PoolItemByName
{
	protected Battle.BattleInstance _battle;
	protected int _radius;
	protected float _resizeSpeed;
	protected int _value;
	protected int _delay;

	protected Nuke()
	{
	}

	public void Init(Vector2 pos, int radius, float resizeSpeed, int val, int delay)
	{
		transform.position = pos;
		_radius = radius;
		_resizeSpeed = resizeSpeed;
		_value = val;
		_delay = delay;

		OnInit();
	}

	protected virtual void OnInit()
	{
	}
}
