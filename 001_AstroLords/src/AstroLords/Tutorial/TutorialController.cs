/*
 * Static coordinator that decides which tutorial chapter plays and keeps exactly one
 * TutorialChapterController in PlayedChapter. On login it listens for quest state changes and
 * starts the on-start tutorial of the best-priority started quest. It also loads server-saved keys
 * of "once shown" tutorials and listens for tutorial controls being shown, pressed or hidden.
 * Every path that starts steps goes through PlayTutorialSteps, which ends the running chapter
 * before building and initialising a new one. Logout undoes the subscriptions and ends play
 * without choosing a successor.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.UI.InputPanels;
using System.Collections.Generic;
using System.Linq;

namespace AstroLords.Tutorial
{
	public class TutorialController
	{
		public static TutorialChapterController PlayedChapter {get; private set;}
		/// <summary>
		/// Both checks are needed because EndTutorialChapter leaves PlayedChapter set and only
		/// clears its steps.
		/// </summary>
		public static bool IsPlaying { get { return PlayedChapter != null && PlayedChapter.IsPlaying; } }
		
		private static string _currTutorialQuest;
		public static string CurrTutorialQuest { get { return _currTutorialQuest; } }
		
		/// <summary>
		/// Value stored on the server under each once-shown key to mark that tutorial as played.
		/// </summary>
		private const int TutorialCompletedIndicator = 1;
		/// <summary>
		/// Control id to the control names whose once-shown tutorial has been played; created at
		/// login and nulled at logout.
		/// </summary>
		private static Dictionary<int, List<string>> _alreadyShownTutorials;
		/// <summary>
		/// Set only after a once-shown tutorial starts, and cleared by every PlayTutorialSteps
		/// call.
		/// </summary>
		private static TutorialControl.TutorialControlKey _deactivationKey;
		
	#region login/logout	
		public static void OnLogin()
		{
			Quests.QuestsModel.Instance.OnQuestStateChanged += UpdateCurrTutorialFromQuest;
			// Runs the quest scan once at login instead of waiting for the first quest change
			// event.
			UpdateCurrTutorialFromQuest(-1, string.Empty);
			
			InitOnceShownTutorial();
		}
		
		public static void OnLogout()
		{
			_currTutorialQuest = null;
			
			DestroyOnceShownTutorial();
			
			Quests.QuestsModel.Instance.OnQuestStateChanged -= UpdateCurrTutorialFromQuest;
			// Passing false stops EndTutorial from picking a new quest tutorial right after
			// logout.
			EndTutorial(false);
		}
		
		
	#endregion
		
		
	
	#region once shown tutorials
		private static void InitOnceShownTutorial()
		{
			TutorialControlsModel.Instance.OnButtonPressedEvent += OnTutorialControlPressed;
			TutorialControlsModel.Instance.OnControlActivated += OnTutorialControlShown;
			TutorialControlsModel.Instance.OnControlDeactivated += OnTutorialControlHidden; 
			TutorialControl.OnVisibleControlNameChanged += OnTutorialControlShown; 
			_alreadyShownTutorials = new Dictionary<int, List<string>>();			
			
			// Keys are split on spaces: a first token "12" with a second token "Build" records id
			// 12 with name "Build", a bare "12" records id 12 with an empty name, and a key whose
			// first token is not an integer is skipped.
			var keys = Quests.QuestsController.GetClientDataKeysOnServer();
			foreach (var key in keys)
			{
				string[] tutorialSplit = key.Split(' ');
				string name = string.Empty;
				int id = -1;
				if (int.TryParse(tutorialSplit[0], out id))
				{
					if (tutorialSplit.Length > 1)
					{
						name = tutorialSplit[1];
					}
					SaveTutorialStepPlayedOnClient(id, name);
				}
			}
		}
	
		private static void DestroyOnceShownTutorial()
		{
			// The model instance may already be gone at logout; the static event on
			// TutorialControl is unsubscribed either way.
			if (TutorialControlsModel.Instance != null)
			{
				TutorialControlsModel.Instance.OnButtonPressedEvent -= OnTutorialControlPressed;
				TutorialControlsModel.Instance.OnControlActivated -= OnTutorialControlShown;
				TutorialControlsModel.Instance.OnControlDeactivated -= OnTutorialControlHidden;
			}
			TutorialControl.OnVisibleControlNameChanged -= OnTutorialControlShown; 
			_alreadyShownTutorials = null;
		}

		private static bool OnceShownTutorialAlreadyPlayed(int id, string name)
		{
			// A null name matches any name recorded for the id; otherwise the exact name must be
			// listed.
			return _alreadyShownTutorials.ContainsKey(id) && 
				(name == null || _alreadyShownTutorials[id].Contains(name));
		}

		private static void SaveOnceShownTutorialPlayed(int id, string name)
		{
			string key = TutorialConfig.GetKey(id, name);
			// Persisted on the server and mirrored locally, so the same session does not replay
			// the tutorial.
			Quests.QuestsController.SaveClientDataOnServer(key, TutorialCompletedIndicator);
			SaveTutorialStepPlayedOnClient(id, name);
		}

		private static void SaveTutorialStepPlayedOnClient(int id, string name)
		{
			if (!_alreadyShownTutorials.ContainsKey(id))
			{
				// A duplicate name is not added twice.
				_alreadyShownTutorials.Add(id, new List<string>(){name});
			} 
			else if (!_alreadyShownTutorials[id].Contains(name))
			{
				_alreadyShownTutorials[id].Add(name);
			}
		}		
	#endregion
	
	
	#region tutorial playing
		public static void PlayAcceptedQuestsTutorial(long id)
		{
			Quests.QuestModel quest = Quests.QuestsModel.Instance.GetQuestById(id);
			if (quest == null)
			{
				return;
			}
			// Only steps configured to play after the quest is accepted are used; an unknown quest
			// or no steps leaves the running tutorial untouched.
			List<TutorialStep> steps = QuestsVisualizationConfig.Instance.GetVisualizationSteps(quest.Name, QuestsVisualizationConfig.QuestTutorialPlayType.PlayedAfterAccept);
			if (steps == null)
			{
				return;
			}
			PlayQuestsTutorial(steps, quest.Name);
		}
		
		private static void PlayQuestsTutorial(List<TutorialStep> steps, string questName)
		{
			_currTutorialQuest = questName;
			PlayTutorialSteps(steps);
		}
		
		public static void PlayTutorialFromDebugPanel(List<TutorialStep> steps)
		{
			// The steps belong to no quest, so the quest name is set to empty.
			_currTutorialQuest = string.Empty;
			PlayTutorialSteps(steps);
		}
		
		private static void PlayTutorialFromOnceShown(int initiatorControlId, string initiatorControlName)
		{
			_currTutorialQuest = string.Empty;

			List<TutorialStep> steps = TutorialConfig.Instance.GetVisualizationSteps(initiatorControlId, initiatorControlName);
			PlayTutorialSteps(steps);
			
			// The key must be set after PlayTutorialSteps, because that call clears it.
			TutorialControl.TutorialControlKey deactivationKey = 
				TutorialConfig.Instance.GetDeactivateTutorialOnKey(new TutorialControl.TutorialControlKey(initiatorControlId, initiatorControlName));
			if (deactivationKey != null)
			{
				SetStopOnKeyHidden(deactivationKey);
			}
			
			SaveOnceShownTutorialPlayed(initiatorControlId, initiatorControlName);
		}
		
		private static void PlayTutorialSteps(List<TutorialStep> steps)
		{
			// When tutorials are disabled, nothing changes and any running chapter keeps playing.
			if (!AppGlobalVariables.TutorialEnabled)
			{
				return;
			}
			SetStopOnKeyHidden(null);
			// Passing false stops EndTutorial from starting a quest tutorial that would be
			// replaced on the next line.
			EndTutorial(false);
			PlayedChapter = new TutorialChapterController();
			// Init also makes step 0 current, which can advance further before this call returns.
			PlayedChapter.Init(steps);
		}

		public static void Update()
		{
			if (IsPlaying)
			{
				PlayedChapter.Update();
			}
		}
	#endregion
	
	
	#region finish playing 
		/// <summary>
		/// True is passed when a chapter finishes or its quest ends, so the next started quest's
		/// tutorial begins at once.
		/// </summary>
		public static void EndTutorial(bool startNewTtuorialFromQuest)
		{
			if (IsPlaying)
			{
				PlayedChapter.EndTutorialChapter();
			}
			if (startNewTtuorialFromQuest)
			{
				UpdateCurrTutorialFromQuest(-1, string.Empty);	
			}
		}
		
		/// <summary>
		/// Both parameters are ignored. While playing, it ends the chapter once its quest is
		/// Completed, Claimed or Failed. Otherwise it picks a started quest with on-start steps.
		/// </summary>
		private static void UpdateCurrTutorialFromQuest(long changedQuestId, string questName)
		{
			if (IsPlaying)
			{
				Quests.QuestModel quest = Quests.QuestsModel.Instance.GetQuestByName(_currTutorialQuest, true);
				if (quest != null && 
					(quest.Status == Quests.QuestStatus.Completed || quest.Status == Quests.QuestStatus.Claimed || quest.Status == Quests.QuestStatus.Failed))
				{
					if (AppGlobalVariables.LogTutorial)
					{
						Debug.Log("Finish tutorial by quest state");
					}
					EndTutorial(true);	
				}
			} else
			{
				Quests.QuestModel chosenQuest = null;
				List<TutorialStep> chosenSteps = null;
				// steps were not inited then start tutorial from quest state
				int currPriority = int.MaxValue;
				
				foreach (var quest in Quests.QuestsModel.Instance.ActiveQuests)
				{
					if (quest.Status != Quests.QuestStatus.Started)
					{
						continue;
					}
					var steps = QuestsVisualizationConfig.Instance.GetVisualizationSteps(quest.Name, QuestsVisualizationConfig.QuestTutorialPlayType.PlayedOnStarted);
					if (steps == null)
					{
						continue;
					}
					
					int priority = QuestsVisualizationConfig.Instance.GetPriority(quest.Name);
					// A lower priority value wins, and ties go to the later quest. For example,
					// quests with priorities 3, 1, 1 in that order choose the third quest.
					if (currPriority < priority)
					{
						continue;
					}
					currPriority = priority;
					
					chosenQuest = quest;
					chosenSteps = steps;
				}
				// Prevents replaying the tutorial of the quest that just ended its chapter while
				// that quest is still Started.
				if (chosenSteps != null && _currTutorialQuest != chosenQuest.Name)
				{
					PlayQuestsTutorial(chosenSteps, chosenQuest.Name);
				}
		
			}
		}
		
		public static void OnTutorialControlHidden(TutorialControl control)
		{
			if (_deactivationKey != null && IsPlaying)
			{
				if (_deactivationKey.Id == control.Id)
				{
					// An empty key name matches any control with the key's id.
					if (string.IsNullOrEmpty(_deactivationKey.Name) || _deactivationKey.Name == control.Name)
					{	
						EndTutorial(true);	
					}
				}
			}
		}
		
		public static void OnTutorialControlShown(TutorialControl control)
		{
			PlayOnceShownTutorialIfNeeded(control.Id, control.Name, true);
		}
		
		public static void OnTutorialControlPressed(int id, string name)
		{
			PlayOnceShownTutorialIfNeeded(id, name, false);
		}

        /// <summary>
        /// A true flag means the control was shown and checks the showing config; false means it
        /// was pressed and checks the pressing config. A running tutorial is never interrupted.
        /// </summary>
        private static void PlayOnceShownTutorialIfNeeded(int id, string name, bool controlShownOrPressed)
        {
            if (!AppGlobalVariables.TutorialEnabled)
            {
                return;
            }
			if(IsPlaying){
				return;
			}
		    //does not exist tutorial on this press/show in tutorial config
            if (!TutorialConfig.Instance.TutorialExistsOnPressingControl(id, name) && !controlShownOrPressed)
            {
                return;
            }
		    if (!TutorialConfig.Instance.TutorialExistsOnShowingControl(id, name) && controlShownOrPressed)
            {
                return; 
            }
		    if (OnceShownTutorialAlreadyPlayed(id, name))
            {
                return;
            }

            PlayTutorialFromOnceShown(id, name);
        }

		private static void SetStopOnKeyHidden(TutorialControl.TutorialControlKey deactivationKey)
		{
			_deactivationKey = deactivationKey;
		}
	#endregion
	}
}
