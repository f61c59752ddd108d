/*
 * On Awake, hides every listed object when AppGlobalVariables.ForEvvitra is false. When the flag
 * is true, their active state is left unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;


public class CopyrightZENMETOR : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> copyRightObjects;

	// Use this for initialization
	void Awake()
	{
		if (!AppGlobalVariables.ForEvvitra)
		{
			foreach (var copyRightObject in copyRightObjects)
			{
				copyRightObject.SetActive(AppGlobalVariables.ForEvvitra);
			}
		}
	}

}
