/*
 * Subclasses the tutorial showable control and replaces the base OnEnable with an empty body,
 * alongside empty destroy and disable hooks.
 */
using UnityEngine;
using AstroLords.Quests;

namespace AstroLords.Tutorial
{
	public class TutorialBattleFrontShowableControl : TutorialShowableControl
	{	
		#region life cycle
		protected override void OnEnable()
		{
			
		}

		protected virtual void OnDestroy()
		{
			
		}

		private void OnDisable()
		{
			
		}
		#endregion
		
		
	}
	
}
