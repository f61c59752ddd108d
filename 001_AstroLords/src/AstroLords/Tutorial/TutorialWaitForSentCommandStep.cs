/*
 * Tutorial step that completes when an outgoing network command carries a "cmd" value equal to
 * CommandInd. It listens to sent data only between tutorial start and end.
 */
using Astrolords.Datatypes;
using UnityEngine;
using Assets.Scripts.AstroLords.Graphics;

namespace AstroLords.Tutorial
{
	public class TutorialWaitForSentCommandStep : TutorialStep
	{
		public int CommandInd;
	
	
		public TutorialWaitForSentCommandStep(
			string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor,
			int commandInd, float duration)
			:
			base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration)
		{
			CommandInd = commandInd;
		}
		
		public override TutorialStep Clone()
		{
			// The copy keeps the name and duration, but gets command index 1000 and default flags
			// instead of this step's values.
			return new TutorialWaitForSentCommandStep(
				Name, false, false, false, string.Empty, Quests.Advisors.ALL, 1000, Duration);
		}
		
		public override string DefaultDebugName 
		{ get {
			return string.Format("Waiting for command {0} sent", CommandInd); 
		} }
		
		/// <summary>
		/// Always accessible, so the chapter's not-accessible timeout never moves the cursor away
		/// from this step.
		/// </summary>
		public override bool IsAccessible { get { return true; } }
		
		public override void OnEditingGUI()
		{
			base.OnEditingGUI();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Command id");
			DebugPanel.NumericTextField(ref CommandInd);
			GUILayout.EndHorizontal();
		}
		
		public override void OnTutorialStart()
		{
			base.OnTutorialStart();
			ALNetwork.OnDataSent += OnCommandSent;
		}
		
		public override void OnTutorialEnd()
		{
			base.OnTutorialEnd();
			ALNetwork.OnDataSent -= OnCommandSent;
		}
		
		private void OnCommandSent(CommandData sentCommand)
		{
			int id = sentCommand.GetInt("cmd");
			if (id == CommandInd)
			{
				// OnStepCompleted ignores this call unless the step is among the chapter's current
				// steps.
				TutorialController.PlayedChapter.OnStepCompleted(this);
			}
		}
	}

}
