/*
 * Marks its object in Awake to survive scene loads, passing either the component or the
 * GameObject.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
	[SerializeField]
	bool _destroyOnLogout = true;

	void Awake()
	{
		if(_destroyOnLogout)
		{
			Object.DontDestroyOnLoad(this);
		}
		else
		{
			Object.DontDestroyOnLoad(gameObject);
		}
	}
}
