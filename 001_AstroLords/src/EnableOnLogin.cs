using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the objects it names hidden until the player has logged in and the bases are created;
/// the login then shows them (BaseModel calls OnLogin).
/// </summary>
public class EnableOnLogin : MonoBehaviour
{
	[SerializeField]
	private GameObject[] _objectsToEnable;

	private static List<EnableOnLogin> _instances = new List<EnableOnLogin>();

	void Awake()
	{
		_instances.Add(this);
		SetObjectsActive(Assets.Scripts.Base.Logic.BaseModel.LoggedIn);
	}

	void OnDestroy()
	{
		_instances.Remove(this);
	}

	public static void OnLogin()
	{
		foreach (var instance in _instances)
			instance.SetObjectsActive(true);
	}

	private void SetObjectsActive(bool active)
	{
		if (_objectsToEnable == null)
			return;
		foreach (var obj in _objectsToEnable)
		{
			if (obj != null)
				obj.SetActive(active);
		}
	}
}
