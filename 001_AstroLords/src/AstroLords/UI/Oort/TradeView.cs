/*
 * Serializable view whose objects are the GameObjects assigned to viewObjects, copied into a new
 * array on each read of getViewObjects; its Dealloc does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using AstroLords.UI;

namespace AstroLords.UI.Oort
{
	[Serializable]
	public sealed class TradeView : BaseView
	{
		public List<GameObject> viewObjects;
		
		public override void Dealloc ()
		{
		}	//------------------------------------------------

		public override GameObject[] getViewObjects
		{
			get
			{
				return viewObjects.ToArray();
			}
		}	//------------------------------------------------
	}	//------------------------------------------------
}
