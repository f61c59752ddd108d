/*
 * Turns a serialized list of highlight objects on or off together; an unassigned list makes both
 * calls do nothing, and both methods are virtual for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialButtonHighlight : MonoBehaviour 
{
	[SerializeField] private List<GameObject> _highLights;

	public virtual void Show () 
	{
		if (_highLights != null)
		{
			foreach (var highLight in _highLights)
			{
				highLight.SetActive(true);
			}
		}
	}
	
	public virtual void Hide () 
	{
		if (_highLights != null)
		{
			foreach (var highLight in _highLights)
			{
				highLight.SetActive(false);
			}
		}
	}
}
