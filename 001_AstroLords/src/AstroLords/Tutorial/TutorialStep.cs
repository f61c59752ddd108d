/*
 * Defines the abstract base for tutorial steps and the serializer that turns steps into
 * CommandData and back. Each step carries flags, an optional advisor tip and an optional maximum
 * duration. On becoming current it clears notifications, records the client tick and runs Update
 * at once. Update force-completes the step after Duration seconds, and shows the tip once the step
 * is current and accessible. TutorialStepSerializer writes the shared fields and then each
 * matching subclass's keys. It reads them back by dispatching on the "Type" string, and returns
 * null for an unknown type.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Quests;
using System;
using System.Diagnostics;
using UnityEngine;

namespace AstroLords.Tutorial
{
	/// <summary>
	/// TutorialStep - вложенный кусок в tutorialChapter.
	/// 
	/// <see cref="TutorialStepSerializer"/>
	/// </summary>
	public abstract class TutorialStep 
	{
		/// <summary>
		/// The constructor always overwrites this initializer. The flag appears as an "M " prefix
		/// in the debug label.
		/// </summary>
		public bool IsMilestone = true;

		/// <summary>
		/// Shown as "O " in the debug label.
		/// </summary>
		public bool IsOptional;
        /// <summary>
        /// Data saved without this key loads with it set to false.
        /// </summary>
        public bool IsFacultative;


		/// <summary>
		/// An empty key means no tip: ShowTip returns early and Serialize omits the OnCurrentTip
		/// entry.
		/// </summary>
		public string OnCurrentTipKey = string.Empty;
		public Quests.Advisors OnCurrentTipAdvisor;

        private string _name;
		/// <summary>
		/// Seconds after activation before Update force-completes the step. Zero or negative, such
		/// as the -1 default, disables the timeout and is not serialized.
		/// </summary>
		public float Duration{get; private set;}
		private static string durationString;

		public TutorialStep(string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor, float duration)
		{
			_name = name;
			IsMilestone = isMilestone;
			IsOptional = isOptional;
            IsFacultative = isFacultative;
			OnCurrentTipKey = onCurrentTipKey;
			OnCurrentTipAdvisor = onCurrentTipAdvisor;
			Duration = duration;
		}

        /// <summary>
        /// Falls back to DefaultDebugName when no name is set. Serialize, Clone and OnEditingGUI
        /// therefore store that fallback text as a real name.
        /// </summary>
        public string Name
        {
            get 
            {
                if (string.IsNullOrEmpty(_name))
                    return DefaultDebugName;
                return _name;
            }
        }

		/// <summary>
		/// Order must match the Advisors integer values, because OnEditingGUI casts the toolbar
		/// index straight to Advisors.
		/// </summary>
		private static string[] _advisorNames = new string[] 
		{ 
			Quests.Advisors.ALL.ToString(), // 0
			Quests.Advisors.MAIN.ToString(), // 1
			Quests.Advisors.SPY.ToString(), // 2
			Quests.Advisors.EXPLORER.ToString(), // 3
			Quests.Advisors.SCIENTIST.ToString(), // 4
			Quests.Advisors.BUILDER.ToString(), // 5
			Quests.Advisors.MILITARIST.ToString(), // 6
			Quests.Advisors.DIPLOMAT.ToString(), // 7
			Quests.Advisors.PRODUCER.ToString() // 8
		};

		/// <summary>
		/// Responders added through SubscribeOnCompleted. With none subscribed, OnCompleted does
		/// nothing.
		/// </summary>
		private event System.Action _onCompleted;

		/// <summary>
		/// Should be raised after sucessfull complete. Exmaple is PressButtonStep after unlocking pressed button.
		/// </summary>
		public void OnCompleted() 
		{
			if (_onCompleted != null)
			{
				_onCompleted(); 
			}
		}

        /// <summary>
        /// Used as the label and as the Name fallback when no name is set.
        /// </summary>
        public abstract string DefaultDebugName { get; }
        /// <summary>
        /// Update shows the tip only while this is true.
        /// </summary>
        public abstract bool IsAccessible { get; }

		public abstract TutorialStep Clone();

		/// <summary>
		/// Subscribes the on completed.
		/// </summary>
		/// <param name="responder">Responder.</param>
		public void SubscribeOnCompleted(System.Action responder) 
		{
			_onCompleted += responder;
		}

		/// <summary>
		/// Unsubscribes the on completed.
		/// </summary>
		/// <param name="responder">Responder.</param>
		public void UnsubscribeOnCompleted(System.Action responder) 
		{
			_onCompleted -= responder;
		}

		public virtual void OnGUI(bool selected)
		{
			if (selected)
			{
				TutorialDebugPanel.BeginGUIBlinkingColor();
			}

            // An optional milestone named X is shown as "O M X".
            GUILayout.Label(string.Format("{0}{1}{2}{3}", IsOptional ? "O " : string.Empty, IsFacultative ? "F " : string.Empty, IsMilestone ? "M " : string.Empty, Name));

			if (selected)
			{
				TutorialDebugPanel.EndGUIBlinkingColor();
			}
		}

		public virtual void OnEditingGUI()
		{
			// Writing the displayed Name back means the first editor pass turns an empty name into
			// the DefaultDebugName text.
			_name = GUILayout.TextField(Name);
			IsMilestone = GUILayout.Toggle(IsMilestone, "Is milestone");
			IsOptional = GUILayout.Toggle(IsOptional, "Is optional");
			IsFacultative = GUILayout.Toggle(IsFacultative, "Is facultative");
			GUILayout.Label("TIP (On step became current)");
			OnCurrentTipKey = GUILayout.TextField(OnCurrentTipKey);
			int advisorToolar = (int)OnCurrentTipAdvisor;
			// The toolbar index is cast directly to Advisors, relying on _advisorNames matching
			// the enum order.
			advisorToolar = GUILayout.Toolbar(advisorToolar, _advisorNames);
			OnCurrentTipAdvisor = (Quests.Advisors)advisorToolar;

			GUILayout.BeginHorizontal();
			GUILayout.Label("Max duration");
			float duration = Duration;
			// Edited through a local because a property cannot be passed by ref.
			DebugPanel.NumericTextField(ref duration);
			this.Duration = duration;
			GUILayout.EndHorizontal();
		}

        /// <summary>
        /// long.MaxValue marks the step as not active or already timed out. The timeout sum in
        /// Update is computed in float, so adding Duration to this value does not overflow and the
        /// check stays false.
        /// </summary>
        private long _activatedTime = long.MaxValue;

		/// <summary>
		/// Raised when playedChapter enters wich this step.
		/// </summary>
		public virtual void OnBecameCurrentStep()
        {
            // Clears notifications left by the previous step before this step's tip can be raised.
            AdvisorNotificationController.Instance.ClearNotifications();
            // Update compares ticks against Duration * 1000, so ticks are measured in thousandths
            // of a Duration second.
            _activatedTime = AppGlobalVariables.ClientTick;
            _tipShowedSinceBecameActive = false;
            // Running Update now lets the tip appear on entry instead of on the next update.
            Update();
		}

        /// <summary>
        /// Reset on each activation, so the tip is shown at most once each time the step becomes
        /// current.
        /// </summary>
        private bool _tipShowedSinceBecameActive;
		private void ShowTip(string tipKey, Quests.Advisors tipAdvisor)
		{
			if (string.IsNullOrEmpty(tipKey)) 
			{
				return;
			}
			AdvisorNotificationController.Instance.OnTutorialTipReceived(tipKey, tipAdvisor);
		}

        public bool IsInActiveTutorial { get; private set; }
        public virtual void OnTutorialStart() 
        { 
            IsInActiveTutorial = true;
        }
        public virtual void OnTutorialEnd() 
        { 
            IsInActiveTutorial = false;
        }

		public virtual void Update() 
		{
			// Example: activated at tick 10000 with Duration 2.5. Once ClientTick passes 12500,
			// the step is reported completed and _activatedTime is reset so the timeout fires only
			// once.
			if (Duration > 0 && AppGlobalVariables.ClientTick > _activatedTime + Duration * 1000)
			{
				TutorialController.PlayedChapter.OnStepCompleted(this);
			    _activatedTime = long.MaxValue;
			}

            // Three guards run in turn: tip already shown, step not current, step not accessible.
            // Only when all three pass is the tip marked as shown and displayed.
            if (_tipShowedSinceBecameActive)
                return;
            
			//We showing tip only when current step is ours.
            if (TutorialController.PlayedChapter.GetStepInd(this) != TutorialController.PlayedChapter.CurrStep)
                return;
            
            //Cant show if we are still not accessible
            if(!this.IsAccessible)
                return;

            _tipShowedSinceBecameActive = true;
            ShowTip(OnCurrentTipKey, OnCurrentTipAdvisor);
		}
	}

    /// <summary>
    /// A tip is stored as a nested CommandData with the advisor written by enum name. Deserialize
    /// parses it back with Enum.Parse, which throws on a name that matches no Advisors member.
    /// </summary>
    internal class TutorialTipSerializer
    {
        public TutorialTipSerializer()
        {
        }

        public static CommandData Serialize(string tipKey, Advisors advisor)
        {
            CommandData data = new CommandData();
            data.SetString("tipLocalizationKey", tipKey);
            data.SetString("tipAuthor", advisor.ToString());
            return data;
        }

        public static void Deserialize(CommandData data, out string tipKey, out Advisors advisor)
        {
            tipKey = data.GetString("tipLocalizationKey");
            advisor = (Advisors)Enum.Parse(typeof(Advisors), data.GetString("tipAuthor"));
        }
    }

	public static class TutorialStepSerializer
	{
        public static TutorialStep Deserialize(CommandData data)
		{
			string type = data.GetString("Type");
			
			string name = data.GetString("Name");
			bool isMilestone = data.GetBool("IsMilestone");
			bool isOptional = data.GetBool("IsOptional");
            bool isFacultative = false;
            if (data.ContainsKey("IsFacultative"))
            {
                isFacultative = data.GetBool("IsFacultative");
            }

			// Without an OnCurrentTip entry the key stays empty, meaning no tip, and the advisor
			// is MAIN.
			string onCurrentTipKey = string.Empty;
			Advisors onCurrentTipAuthor = Advisors.MAIN;
			string onCompletedTipKey = string.Empty;
			Advisors onCompletedTipAuthor = Advisors.MAIN;

			if (data.ContainsKey("OnCurrentTip"))
			{
                TutorialTipSerializer.Deserialize(data.GetCommandData("OnCurrentTip"), out onCurrentTipKey, out onCurrentTipAuthor);
			}
			if (data.ContainsKey("OnCompletedTip"))
			{
                TutorialTipSerializer.Deserialize(data.GetCommandData("OnCompletedTip"), out onCompletedTipKey, out onCompletedTipAuthor);
			}

			// Stays -1 when absent, which matches Serialize leaving out non-positive durations;
			// the step then has no timeout.
			float duration = -1f;
			if (data.ContainsKey("Duration"))
			{
				duration = data.GetFloat("Duration");
			}

			// Type is compared with literal strings or a serializer's TypeName constant, and the
			// first match builds the step. Each subclass serializer receives the shared values and
			// reads its own keys from data.
			if (type == "PressButtonStep")
			{
                return TutorialPressButtonStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
			if (type == "WaitForSecondsStep")
			{
                return TutorialWaitForSecondsStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
			if (type == "Dragging")
			{
                return TutorialDraggingStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
			if (type == "GoToScene")
			{
                return TutorialGoToSpecificSceneStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
            if (type == "InputNumber")
			{
                return TutorialInputNumberStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
            if (type == "InputText")
			{
                return TutorialInputTextStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
            if (type == "PressOnBuilding")
			{
                return TutorialPressOnBuildingStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
			if (type == TutorialWaitForLearningScienceStepSerializer.TypeName)
			{
				return TutorialWaitForLearningScienceStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
			}
            if (type == TutorialShowPopupStepSerializer.TypeName)
            {
                return TutorialShowPopupStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == TutorialUnblockButtonStepSerializer.TypeName)
            {
                return TutorialUnblockButtonStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "TutorialWaitForSentCommandStep")
            {
                return TutorialWaitForSentCommandStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "TutorialGOTOStep")
            {
                return TutorialGOTOStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "SendCommandStep")
            {
                return TutorialSendCommandStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == TutorialStartQuestFightStepSerializer.TypeName)
            {
                return TutorialStartQuestFightStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "TutorialShowObjectStep")
            {
                return TutorialShowObjectStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "TutorialWaitForShootingStep")
            {
                return TutorialWaitForShootingStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "TutorialOpenBrowserStep")
            {
                return TutorialOpenBrowserStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "TutorialCompleteQuestStep")
            {
                return TutorialCompleteQuestStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }
            if (type == "PressOnHexStep")
            {
                return TutorialPressOnHexStepSerializer.Deserialize(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAuthor, duration, data);
            }

			// A missing or unknown Type logs an error and returns null, so callers must handle a
			// null step.
			UnityEngine.Debug.LogError("TutorialStepSerializer cant deserialize data with type " + type);
			return null;
		}

        public static CommandData Serialize(TutorialStep step)
		{
            CommandData data = new CommandData();
			// This reads the Name property, so a step without its own name is saved under its
			// DefaultDebugName.
			data.SetString("Name", step.Name);
			data.SetBool("IsMilestone", step.IsMilestone);
			data.SetBool("IsOptional", step.IsOptional);
			data.SetBool("IsFacultative", step.IsFacultative);

			// Only positive durations are written, so Deserialize's -1 default restores "no
			// timeout".
			if (step.Duration > 0)
			{
				data.SetFloat("Duration", step.Duration);
			}

			if (!string.IsNullOrEmpty(step.OnCurrentTipKey))
			{
                data.SetCommandData("OnCurrentTip", TutorialTipSerializer.Serialize(step.OnCurrentTipKey, step.OnCurrentTipAdvisor));
			}

			// These checks are independent rather than else-if. A step that is an instance of
			// several listed types gets each matching serializer in this order, and later ones
			// overwrite shared keys such as Type.
			if (step is TutorialPressButtonStep)
			{
                TutorialPressButtonStepSerializer.Serialize(step as TutorialPressButtonStep, data);
			}

			if (step is TutorialWaitForSecondsStep)
			{
                TutorialWaitForSecondsStepSerializer.Serialize(step as TutorialWaitForSecondsStep, data);
			}

			if (step is TutorialDraggingStep)
			{
                TutorialDraggingStepSerializer.Serialize(step as TutorialDraggingStep, data);

			}

			if (step is TutorialGoToSpecificSceneStep)
			{
                TutorialGoToSpecificSceneStepSerializer.Serialize(step as TutorialGoToSpecificSceneStep, data);
			}
            if (step is TutorialInputNumberStep)
			{
                TutorialInputNumberStepSerializer.Serialize(step as TutorialInputNumberStep, data); 
			}
            if (step is TutorialInputTextStep)
            {
                TutorialInputTextStepSerializer.Serialize(step as TutorialInputTextStep, data); 
            }
			if (step is TutorialPressOnBuildingStep)
			{
                TutorialPressOnBuildingStepSerializer.Serialize(step as TutorialPressOnBuildingStep, data); 
			}
			if (step is TutorialWaitForLearningScienceStep)
			{
				TutorialWaitForLearningScienceStepSerializer.Serialize(step as TutorialWaitForLearningScienceStep, data);
			}
            if (step is TutorialShowPopupStep)
            {
                TutorialShowPopupStepSerializer.Serialize(step as TutorialShowPopupStep, data);
            }
            if (step is TutorialUnblockButtonStep)
            {
                TutorialUnblockButtonStepSerializer.Serialize(step as TutorialUnblockButtonStep, data);
            }
            if (step is TutorialWaitForSentCommandStep)
            {
                TutorialWaitForSentCommandStepSerializer.Serialize(step as TutorialWaitForSentCommandStep, data);
            }
            if (step is TutorialGOTOStep)
            {
                TutorialGOTOStepSerializer.Serialize(step as TutorialGOTOStep, data);
            }
            if (step is TutorialSendCommandStep)
            {
                TutorialSendCommandStepSerializer.Serialize(step as TutorialSendCommandStep, data);
            }
            if (step is TutorialStartQuestFightStep)
            {
                TutorialStartQuestFightStepSerializer.Serialize(step as TutorialStartQuestFightStep, data);
            }
            if (step is TutorialShowObjectStep)
            {
                TutorialShowObjectStepSerializer.Serialize(step as TutorialShowObjectStep, data);
            }
            if (step is TutorialWaitForShootingStep)
            {
                TutorialWaitForShootingStepSerializer.Serialize(step as TutorialWaitForShootingStep, data);
            }
            if (step is TutorialOpenBrowserStep)
            {
                TutorialOpenBrowserStepSerializer.Serialize(step as TutorialOpenBrowserStep, data);
            }
            if (step is TutorialCompleteQuestStep)
            {
                TutorialCompleteQuestStepSerializer.Serialize(step as TutorialCompleteQuestStep, data);
            }
            if (step is TutorialPressOnHexStep)
            {
                TutorialPressOnHexStepSerializer.Serialize(step as TutorialPressOnHexStep, data);
            }

			return data;
		}
	}
}
