/*
 * Holds a UILabel reference, taking the one on the same GameObject in Start when none is assigned
 * in the inspector; Start also logs an error.
 */
using System;
using Coin = System.Int32;
using Diamond = System.Int32;

using AstroLords.Configs;
using AstroLords.Presentation;
using AstroLords.Observers;
using ProfileData = System.Object;

using UnityEngine;

public class UIConfigLabel : MonoBehaviour
{
	[SerializeField] private UILabel _label;

	void Start ()
	{
		Debug.LogError("Not implem");
		if(this._label == null)
		{
			this._label = gameObject.GetComponent<UILabel>();
		}
	}
}
