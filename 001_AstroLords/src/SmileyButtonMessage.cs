/*
 * A button that sends its symbol sequence by SendMessage to a target object, calling the method
 * name set in the inspector. Start adds a UIButtonMessage wired to its own AddSmiley when the
 * object has none. Because the script also runs in edit mode, ticking _resetIco in the inspector
 * sets the child sprite to the sequence, sizes it and adds a collider once.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class SmileyButtonMessage : MonoBehaviour
{
	[SerializeField] private string _symbolSequence;
	[SerializeField] private string _functionName;
	[SerializeField] private GameObject _target;
	[SerializeField] private bool _resetIco;
	
	void Start()
	{
		if(this.GetComponent<UIButtonMessage>() == null)
		{
			UIButtonMessage messageComponent = this.gameObject.AddComponent<UIButtonMessage>();
			
			try
			{
				messageComponent.target = this.gameObject;
			    messageComponent.functionName = "AddSmiley";
			}
			catch(System.Exception e)
			{
				Debug.LogError(e.Message);
			}

		}
	}
	
	void Update()
	{
		if(_resetIco)
		{
			UISprite sprite = this.gameObject.GetComponentInChildren<UISprite>();
			if(sprite != null)
			{
				sprite.spriteName = _symbolSequence ;
				sprite.MakePixelPerfect();
				NGUITools.AddWidgetCollider(gameObject);
			}
			_resetIco = false;
		}
	}
	
	
	public void AddSmiley()
	{
		// DontRequireReceiver means a target without that method is ignored silently instead of
		// logging an error.
		_target.SendMessage( _functionName , _symbolSequence, SendMessageOptions.DontRequireReceiver);
	}
}
