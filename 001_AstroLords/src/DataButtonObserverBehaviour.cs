/*
 * Button that sends a named message when the chosen NGUI input event occurs. Bound data that
 * implements ISendMessageReceiver picks the receiver; otherwise the serialized target, the
 * facade's UI receiver or an upward send is used. The data, or this object when there is none, is
 * sent as the argument.
 */
using AstroLords;
using UnityEngine;

public class DataButtonObserverBehaviour : BaseDataObserverBehaviour
{
	public GameObject target;
	public string functionName;
	private bool mStarted = false;
	private bool mHighlighted = false;
	public DataButtonObserverBehaviour.Trigger trigger;
	public bool isOnlyUpwards;
	
	public DataButtonObserverBehaviour ()
	{
	}
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick
	}

	public override void Init ()
	{
		mStarted = true;
		base.Init ();
	}
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		
		// A button re-enabled while still highlighted gets its hover state checked again.
		if (mStarted && mHighlighted)
		{
			OnHover (UICamera.IsHighlighted(gameObject));
		}
	}

	private void OnHover (bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))
			{
				Send ();
			}
			// The highlight state is kept for OnEnable's check.
			mHighlighted = isOver;
		}
	}

	private void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))
			{
				Send();
			}
		}
	}

	private void OnClick ()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Send ();
		}
	}

	private void OnDoubleClick ()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
		{
			Send ();
		}
	}

	private void Send ()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		
		// Data that implements ISendMessageReceiver overrides the serialized target.
		GameObject _target = Data != null && ClassUtils.isImplementInterface<ISendMessageReceiver>(Data)
			? (Data as ISendMessageReceiver).receiver
				: target;
		
		object argument = Data == null ? gameObject : Data;
		// With no target and no facade, or when isOnlyUpwards is set, the message goes up the
		// parent chain.
		if ((null == _target && !AppFacade.isExistFacade) || isOnlyUpwards)
		{
			SendMessageUpwards(functionName, argument, SendMessageOptions.DontRequireReceiver);
			return;
		}
		
		if (null == _target)
		{
			// When a facade exists, it supplies the fallback receiver.
			_target = AppFacade.UiSendMessageReceiver;
		}
		_target.SendMessage(functionName, argument, SendMessageOptions.DontRequireReceiver);
	}
}
