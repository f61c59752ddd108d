using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Tutorial
{
	public class TutorialChapterController
	{
		//returning to milestone if we stay at not accessible step for too long (usually it happens when user builds building from toggles)
		//if the step is NOT FACULTATIVE we can move to the latest milestone, and if the step is FACULTATIVE we skip this step
		private const long _ticksBeforeBackToMilestone = 2000; //ticks = 1/1000 second
		private int _currStep = -1;
		//used to monitor whether current step was accessible
		private int _lastCurrStep = -1;
		
		//DebugPanelTutorial is used to play steps not from quests. to send these steps to server it sends steps themselves and not values
		//specifying steps.
		//to solve this we send steps as values. we can change this later and send steps some other way
		private const float UpdateSendStepsToServerDuration = 1f;
		private int _stepToSendToServer = -1;
		private float _remainingTime = UpdateSendStepsToServerDuration;
		
		private List<TutorialStep> _steps;
		private List<TutorialStep> _currentSteps;
		private List<bool> _stepsCompleted;
		private long _notAccessibleTimer;
	
		public TutorialChapterController()
		{
		}
		
		public IEnumerable<TutorialStep> CurrentSteps { get { return _currentSteps; } }

		public int CurrStep 
		{
			get
			{
				return _currStep;
			}
			private set
			{
				if (value == _currStep)
				{
					return;
				}
				
				if (value < _currStep)
				{
					//rewinding
					//completed true steps now are not completed
					for (int i = value; i < Mathf.Min(_currStep, _stepsCompleted.Count); i++)
					{
						_stepsCompleted[i] = false;
					}
				}
				
				
				if (AppGlobalVariables.LogTutorial)
				{
					string oldStepName = string.Empty;
					if (_currStep >= 0 && _currStep < _steps.Count)
					{
						oldStepName = _steps[_currStep].Name;
					}
					string newStepName = string.Empty;
					if (value >= 0 && value < _steps.Count)
					{
						newStepName = _steps[value].Name;
					}
					Debug.Log(string.Format(
						"step changed from {0}:{3} to {1}:{4}, quest={2}", _currStep, value, TutorialController.CurrTutorialQuest, oldStepName, newStepName)); 
				}
				
				
				
				_currStep = value;
				UpdateCurrSteps();
				
				if (!IsPlaying) //NOT IsReadyForPlaying - Tutorial may be started without quests and they are not loaded
				{
					return; //tutorial steps were changed before tutorial was completely initialized (e.g minors from debug panel)
				}
				
				SendTutorialStepToServer(_currStep);
			
				TutorialStep step = _steps[_currStep];
				step.OnBecameCurrentStep();
				TutorialGOTOStep gotoStep = step as TutorialGOTOStep;
				if (gotoStep != null)
				{
					CurrStep = gotoStep.PointedStep;
				}
			}
		}
		
		public int GetStepInd(TutorialStep step)
		{
			return _steps.IndexOf(step);
		}
		
		public TutorialStep GetStep(string name)
		{
			foreach (var step in _steps)
			{	
				if (step.Name == name)
				{
					return step;
				}
			}
			return null;
		}
		
		//is steps was initialized
		public bool IsPlaying { get { return _steps != null; } }

		
		public void EndTutorialChapter()
		{
			if (!IsPlaying)
			{
				return;
			}
			
			foreach (var step in _steps)
			{
				step.OnTutorialEnd();	
			}
			_steps = null;
			_stepsCompleted = null;
			_currentSteps = null;
			UpdateArrow(); //hides arrow
		}
		
		public void Init(List<TutorialStep> steps)
		{
			_steps = steps;
			_currentSteps = new List<TutorialStep>();
			_stepsCompleted = new List<bool>();
			foreach (var step in _steps)
			{
				step.OnTutorialStart();
				_stepsCompleted.Add(false);
			}
		
			//init first step
			CurrStep = 0;
			
			UpdateCurrSteps();
			UpdateSelectedSteps();
		}
		
		public void Update()
		{
			UpdateSendingStepsToServer();

			if (!IsPlaying)
			{
				return;
			}
			
			UpdateSteps();
			UpdateSelectedSteps();
			UpdateArrow();
			
			#if DEBUG
			if (AstroInput.GetKeyUp(KeyCode.T))
				Debug.Log(string.Format("step = {0}", _currStep));
			#endif
		}
		
		private void UpdateCurrSteps()
		{
			_currentSteps.Clear();
			
			if (_currStep >= _steps.Count)
			{
				if (AppGlobalVariables.LogTutorial)
				{
					Debug.Log("Tutorial chapter completed");
				}
				TutorialController.EndTutorial(true);
				return;
			}
			
			_currentSteps.Add(_steps[_currStep]);
			int i = _currStep;
			if (i >= _steps.Count)
			{
				return;
			}

			while (_steps[i].IsOptional)
			{
				i++;
				if (i >= _steps.Count)
				{
					break;
				}
				_currentSteps.Add(_steps[i]);
			}
		}
		
		public bool IsCompleted(TutorialStep step)
		{
			if (!IsPlaying)
			{
				return false;
			}
			
			foreach (var curStep in _currentSteps)
			{
				if (curStep == step)
				{
					return _stepsCompleted[_steps.IndexOf(step)];
				}	
			}
			return false;
		}
		
		public void OnStepCompleted(TutorialStep step)
		{
			if (!IsPlaying)
			{
				return;
			}
			
			foreach (var curStep in _currentSteps)
			{
				if (curStep == step)
				{	
					_stepsCompleted[_steps.IndexOf(step)] = true;
					curStep.OnCompleted();
					break;
				}	
			}
			UpdateCurrSteps();
		}
		
		private void UpdateSteps()
		{
			foreach (var step in _steps)
			{
				step.Update();
			}
			
		}
	
		//always called
		private void UpdateSelectedSteps()
		{
			MoveCursorForwardIfPossible();
			MoveCursorFromNotAccessibleStep();
			
			_lastCurrStep = _currStep;
		}
		
		private void MoveCursorForwardIfPossible()
		{
			for (int i = _currentSteps.Count - 1; i >= 0; i--)
			{
				int stepInd = _steps.IndexOf(_currentSteps[i]);
				if (stepInd == -1) //step from another tutorial
				{
					return;
				}
				if (_stepsCompleted[stepInd])
				{
					CurrStep = stepInd + 1;
					return;
				}	
			}
		}
	
		private void MoveCursorFromNotAccessibleStep()
		{
			if (!IsPlaying)
			{
				return;
			}
			
			long currTime = AppGlobalVariables.ClientTick;
			
			if (_steps[_currStep].IsAccessible)
			{
				_notAccessibleTimer = currTime;
				return;
			}
			
			if (_lastCurrStep != _currStep)
			{
				_notAccessibleTimer = currTime;
				return;
			}
			
			if ((currTime - _notAccessibleTimer) <= _ticksBeforeBackToMilestone)
				return;
			
			if (_steps[_currStep].IsFacultative)
			{
				CurrStep++;
			} else
			{
				int min = LastCompletedMilestone();
				if (min == -1)
				{ //no milestones early
					CurrStep = 0;
				} else
				{
					CurrStep = min;
				}
			}
		}
	
		private int LastCompletedMilestone()
		{
			for (int i = _currStep; i >= 0; i--)
			{
				if (_steps[i].IsMilestone)
				{
					return i;
				}
			}
			return -1;
		}
		
		private void UpdateArrow()
		{
			if (TutorialView.Instance == null)
			{
				return;
			}
		
			if (!IsPlaying)
			{
				TutorialView.Instance.HideArrowAndFinger();
				return;
			}
			
			TutorialStep step = _steps[_currStep];
			
			
		//BUTTONS
			TutorialPressButtonStep buttonStep = step as TutorialPressButtonStep;
			bool arrowSet = false;
			if (buttonStep != null && buttonStep.IsAccessible)
			{
				//show/hide
				if (TutorialView.Instance.ShownTutorialControlId != buttonStep.TutorialControlId || 
				!TutorialView.Instance.ArrowShown)
				{
					TutorialView.Instance.ShowArrow(buttonStep.TutorialControlId, buttonStep.TutorialButtonName, buttonStep.HighlightSettings);
				}
				arrowSet = true;
			}
			
		//GOTO SCENES 
			var goToScene = step as TutorialGoToSpecificSceneStep;
			if (goToScene != null && goToScene.IsAccessible)
			{
				//show/hide
				var button = goToScene.GetTargetButton();
				if (TutorialView.Instance.ShownTutorialControlId != button.Id ||
					!TutorialView.Instance.ArrowShown)
				{
					TutorialView.Instance.ShowArrow(button.Id, button.Name, 
						new HighlightSettings(Tutorial2DArrow.ArrowDirection.Left));
				}
				arrowSet = true;
			}

		//TRANSFORM ARROW	
			var pressOnTransformStep = step as TutorialPressOnTransform;
			if (pressOnTransformStep != null && step.IsAccessible)
			{
				var target = pressOnTransformStep.GetTargetTransform();
				if ((target != null && target != TutorialView.Instance.ShownTransform) || !TutorialView.Instance.ArrowShown)
				{
					TutorialView.Instance.ShowArrow(target, pressOnTransformStep.GetBuildingId());
				}	
				arrowSet = true;
			}
				
			if (!arrowSet)
			{
				TutorialView.Instance.HideArrow();
			}
			
			bool fingerSet = false;
		//FINGER
			TutorialStepWithFinger stepWithFinger = step as TutorialStepWithFinger;
			if (stepWithFinger != null && stepWithFinger.IsAccessible && stepWithFinger.FingerCanBeShown)
			{
				TutorialControl control = TutorialControlsModel.Instance.GetControl(stepWithFinger.DraggedControlId, stepWithFinger.DraggedControlName);
				Transform target = control.transform;
				if ((target != null && target != TutorialView.Instance.ShownTransform) || !TutorialView.Instance.FingerShown)
				{
					Vector2 highlightShift = Vector2.zero;
					if (stepWithFinger.HighlightSettings != null)
					{
						highlightShift = stepWithFinger.HighlightSettings.HighlightShift;
					}
					TutorialView.Instance.ShowFinger(target, stepWithFinger.DragVector, highlightShift);
				}	
				fingerSet = true;
			}
			
			if (!fingerSet)
			{
				TutorialView.Instance.HideFinger();
			}
		}
		
		
		//server tutorial logic
		private void SendTutorialStepToServer(int minorStep)
		{
			int priority = QuestsVisualizationConfig.Instance.GetPriority(TutorialController.CurrTutorialQuest);
			if (priority == int.MaxValue)
			{
				return; //steps not from quest
			}
			_stepToSendToServer = minorStep + priority * 10000;
			GoogleAnalytics.Instance.SendStepTutorial(priority);
		}
		
		private void UpdateSendingStepsToServer()
		{
			if (_stepToSendToServer == -1)
			{
				return;
			}
			_remainingTime -= Time.deltaTime;
			if (_remainingTime > 0.0f)
			{
				return;
			}
			_remainingTime = UpdateSendStepsToServerDuration;
		
			CommandData data = new CommandData(ServerCommand.TutorialSetStep);
			data.SetInt("tutorialStep", _stepToSendToServer);
			_stepToSendToServer = -1;
			NetworkCommandsProcessor.SendToServer(data);
		}
	}
}
