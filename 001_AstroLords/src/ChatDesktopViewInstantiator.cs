/*
 * After the base OnEnable, hands the inspector-set back sprite, fast-input anchor and top position
 * to the ChatDesktopView on _instance.
 */
using UnityEngine;

public class ChatDesktopViewInstantiator : Instantiator
{
	[SerializeField]
	private UISprite _stretchBack;

	[SerializeField]
	private UIAnchor _overridenFastInputAnchor;

	[SerializeField]
	private float _topDraggablePos;

	public override void OnEnable()
	{
		base.OnEnable();

		var chatDesktopView = _instance.GetComponent<ChatDesktopView>();
		chatDesktopView.Init(_stretchBack, _overridenFastInputAnchor, _topDraggablePos);
	}
}
