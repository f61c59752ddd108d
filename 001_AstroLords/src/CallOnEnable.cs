/*
 * Forwards this component's enable and disable events, in edit mode too, to named methods on a
 * target object through SendMessage.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CallOnEnable : MonoBehaviour
{

	[SerializeField] string _onEnableFuncName;
	[SerializeField] string _onDisableFuncName;
	[SerializeField] GameObject _target;

	void OnEnable()
	{
		CallFunc(_onEnableFuncName);
	}

	void OnDisable()
	{
		CallFunc(_onDisableFuncName);
	}

	void CallFunc( string name )
	{
		if (_target != null && !string.IsNullOrEmpty(name) )
		{
			// DontRequireReceiver keeps a missing method from raising an error.
			_target.SendMessage(name, this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
