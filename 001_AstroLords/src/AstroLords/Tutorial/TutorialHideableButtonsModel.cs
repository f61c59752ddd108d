/*
 * Keeps static registries of tutorial hideable and showable controls keyed by name, and decides
 * whether each is visible. Hideables are unblocked by name: Init collects unblock-button steps
 * from quests already archived or completed, and OnQuestStateChanged adds more as quests finish.
 * Controls register themselves and are hidden or unhidden on arrival. Showables use explicit shown
 * and hidden name lists that override each control's ShownByDefault. Init subscribes to quest
 * changes and Destroy clears every collection and unsubscribes, so the two must be paired.
 */
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Quests;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialHideableButtonsModel
    {
        /// <summary>
        /// Names stay here without duplicates whether or not a matching control is registered, so a
        /// control that appears later is unhidden when it registers.
        /// </summary>
        private static List<string> _unblockedHideableNames = new List<string>();
        /// <summary>
        /// Holds the first control registered under each name.
        /// </summary>
        private static Dictionary<string, TutorialHideableControl> _hideables = new Dictionary<string, TutorialHideableControl>();

        public static Action<TutorialHideableControl> OnHideableAdded;
        public static Action<TutorialHideableControl> OnHideableRemoved;


        /// <summary>
        /// Together with _blockedShowableNames, holds explicit overrides; SetShowableShown keeps a
        /// name in at most one of the two lists.
        /// </summary>
        private static List<string> _unblockedShowableNames = new List<string>();
        private static List<string> _blockedShowableNames = new List<string>();
        private static Dictionary<string, TutorialShowableControl> _showables = new Dictionary<string, TutorialShowableControl>();

        public static Action<TutorialShowableControl> OnShowableAdded;
        public static Action<TutorialShowableControl> OnShowableRemoved;


        public static void Init()
        {
            InitHideable();
            InitShowable();

            // Subscribed after both registries are initialised, so quest changes unblock names
            // into freshly cleared lists.
            QuestsModel.Instance.OnQuestStateChanged += OnQuestStateChanged;
        }

        public static void Destroy()
        {
            if (_unblockedHideableNames != null)
            {
                _unblockedHideableNames.Clear();
            }

            if (_hideables != null)
            {
                _hideables.Clear();
            }

           
            if (_unblockedShowableNames != null)
            {
                _unblockedShowableNames.Clear();
            }

            if (_blockedShowableNames != null)
            {
                _blockedShowableNames.Clear();
            }

            if (_showables != null)
            {
                _showables.Clear();
            }

            QuestsModel.Instance.OnQuestStateChanged -= OnQuestStateChanged;
        }

        /// <summary>
        /// The name comes from the event rather than the quest, so a quest missing from the model
        /// still unblocks its buttons, as claimed, failed or completed quests do.
        /// </summary>
        public static void OnQuestStateChanged(long questId, string name)
        {
            var quest = QuestsModel.Instance.GetQuestById(questId);
            if (quest == null || quest.Status == QuestStatus.Claimed || quest.Status == QuestStatus.Failed || quest.Status == QuestStatus.Completed)
            {
                AddUnblockedButtonsByQuest(name);
            }
        }

        private static void InitHideable()
        {
            _unblockedHideableNames.Clear();

            foreach (var archievedQuest in QuestsModel.Instance.ArchievedQuests)
            {
                AddUnblockedButtonsByQuest(archievedQuest.Name);
            }

            foreach (var activeQuest in QuestsModel.Instance.ActiveQuests)
            {
                if (activeQuest.Status == QuestStatus.Completed)
                {
                    AddUnblockedButtonsByQuest(activeQuest.Name);
                }
            }
        }



        private static void AddUnblockedButtonsByQuest(string questName)
        {
            // Steps are read with the NotDefined play type. Only TutorialUnblockButtonSteps
            // contribute a name, and a quest without steps adds nothing.
            var tutorialSteps = QuestsVisualizationConfig.Instance.GetVisualizationSteps(questName,
                                                                          QuestsVisualizationConfig.QuestTutorialPlayType.NotDefined);
            if (tutorialSteps == null)
            {
                return;
            }

            foreach (var tutorialStep in tutorialSteps)
            {
                var unblockStep = tutorialStep as TutorialUnblockButtonStep;
                if (unblockStep == null)
                {
                    continue;
                }

                AddUnblockedButton(unblockStep.HideableName, false);
            }
        }


        /// <summary>
        /// Records the name once and unhides the control registered under it, if any; fromTutorial
        /// becomes Unhide's showEffect.
        /// </summary>
        public static void AddUnblockedButton(string hideableName, bool fromTutorial)
        {
            if (!_unblockedHideableNames.Contains(hideableName))
            {
                _unblockedHideableNames.Add(hideableName);
            }

            if (_hideables.ContainsKey(hideableName))
            {
                _hideables[hideableName].Unhide(fromTutorial);
            }
        }

        public static bool IsHideableUnblocked(string hideableName)
        {
            // With the tutorial disabled, every name counts as unblocked.
            return _unblockedHideableNames.Contains(hideableName) || !AppGlobalVariables.TutorialEnabled;
        }


        public static IEnumerable<TutorialHideableControl> Hideables { get { return _hideables.Values; } }

        /// <summary>
        /// With the tutorial disabled, controls are neither hidden nor registered. Visibility is
        /// applied before the duplicate check, so a second control under a registered name is still
        /// hidden or shown, but only the first is stored and announced through OnHideableAdded.
        /// </summary>
        public static void AddHideable(TutorialHideableControl hideable)
        {
            if (!AppGlobalVariables.TutorialEnabled)
            {
                return;
            }

            var isUnblockedActually = _unblockedHideableNames.Contains(hideable.HideableName);
            if (isUnblockedActually)
            {
                hideable.Unhide(false);
            }
            else
            {
                hideable.Hide();
            }

            if (_hideables.ContainsKey(hideable.HideableName))
            {
                return;
            }

            _hideables.Add(hideable.HideableName, hideable);
            if (OnHideableAdded != null)
            {
                OnHideableAdded(hideable);
            }
        }

        public static void RemoveHideable(TutorialHideableControl hideable)
        {
            if (_hideables.ContainsKey(hideable.HideableName))
            {
                _hideables.Remove(hideable.HideableName);
                if (OnHideableRemoved != null)
                {
                    OnHideableRemoved(hideable);
                }
            }
        }



        public static void DebugUnblockAll()
        {
            Debug.Log("Debug unblock all hideable buttons");

            // Unhide activates game objects whose OnEnable calls AddHideable; iterating a copy
            // keeps the enumeration valid if entries are added meanwhile.
            var hideables = new List<TutorialHideableControl>();
            foreach (var hideable in _hideables.Values)
            {
                hideables.Add(hideable);
            }

            foreach (var hideable in hideables)
            {
                AddUnblockedButton(hideable.HideableName, false);
            }
        }

        public static void DebugBlockAll()
        {
            Debug.Log("Debug block all hideable buttons");

            // Hide only deactivates, and controls unregister in OnDestroy, so every control stays
            // registered and can be unblocked again.
            _unblockedHideableNames.Clear();
            foreach (var hideable in _hideables.Values)
            {
                hideable.Hide();
            }
        }

        public static void DebugUnblockButton(string hideableButtonName)
        {
            AddUnblockedButton(hideableButtonName, true);
        }


        public static IEnumerable<TutorialShowableControl> Showables {get { return _showables.Values; }}

        private static void InitShowable()
        {
            _unblockedShowableNames.Clear();
            _blockedShowableNames.Clear();
            _showables.Clear();
        }

        public static void AddShowable(TutorialShowableControl showable)
        {
            // Unlike hideables, a showable with an empty or already registered name is ignored and
            // its visibility is left unchanged.
            if (string.IsNullOrEmpty(showable.ShowableName) || _showables.ContainsKey(showable.ShowableName))
            {
                return;
            }

            bool shown;

            if (_unblockedShowableNames.Contains(showable.ShowableName))
            {
                shown = true;
            }
            else if(_blockedShowableNames.Contains(showable.ShowableName))
            {
                shown = false;
            }
            else
            {
                shown = showable.ShownByDefault;
            }

            if (shown)
            {
                showable.Show();
            }
            else
            {
                showable.Hide();
            }

            _showables.Add(showable.ShowableName, showable);
            if (OnShowableAdded != null)
            {
                OnShowableAdded(showable);
            }
        }

        public static void RemoveShowable(string showableName)
        {
            if (string.IsNullOrEmpty(showableName))
            {
                return;
            }

            TutorialShowableControl showable;
            if (_showables.TryGetValue(showableName, out showable))
            {
                _showables.Remove(showableName);
                if (OnShowableRemoved != null)
                {
                    OnShowableRemoved(showable);
                }
            }
        }

        public static bool ShowableExists(string showableName)
        {
            return !string.IsNullOrEmpty(showableName) && _showables.ContainsKey(showableName);
        }

        /// <summary>
        /// Resolution order: tutorial disabled gives true, then the shown list, then the hidden
        /// list, then the registered control's ShownByDefault, and false for an unknown name.
        /// </summary>
        public static bool ShowableShown(string showableName)
        {
            if (!AppGlobalVariables.TutorialEnabled)
            {
                return true;
            }

            if (_unblockedShowableNames.Contains(showableName))
            {
                return true;
            }

            if (_blockedShowableNames.Contains(showableName))
            {
                return false;
            }

            TutorialShowableControl showable;
            if (_showables.TryGetValue(showableName, out showable))
            {
                return showable.ShownByDefault;
            }

            return false;
        }

        /// <summary>
        /// Updates the override lists even when no control with the name is registered, so a
        /// control added later picks up the state in AddShowable.
        /// </summary>
        public static void SetShowableShown(string showableName, bool shown)
        {
            if (shown)
            {
                if (!_unblockedShowableNames.Contains(showableName))
                {
                    _unblockedShowableNames.Add(showableName);
                }

                _blockedShowableNames.Remove(showableName);         
          
                if (_showables.ContainsKey(showableName))
                {
                    var showable = _showables[showableName];
                    showable.Show();
                }
            }
            else
            {
                _unblockedShowableNames.Remove(showableName);

                if (!_blockedShowableNames.Contains(showableName))
                {
                    _blockedShowableNames.Add(showableName);
                }

                if (_showables.ContainsKey(showableName))
                {
                    var showable = _showables[showableName];
                    showable.Hide();
                }
            }
        }

        /// <summary>
        /// Applies the control's default through SetShowableShown, then drops the name from both
        /// lists so later lookups fall back to ShownByDefault. An unregistered name only loses its
        /// override.
        /// </summary>
        public static void SetShowableDefaultState(string showableName)
        {
            TutorialShowableControl showable;
            if (_showables.TryGetValue(showableName, out showable))
            {
                SetShowableShown(showable.ShowableName, showable.ShownByDefault);
            }

            _unblockedShowableNames.Remove(showableName);
            _blockedShowableNames.Remove(showableName);
        }
    }
}
