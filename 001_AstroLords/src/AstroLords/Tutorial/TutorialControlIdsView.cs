/*
 * Debug overlay that puts a text label over tutorial UI elements, in one of two exclusive modes.
 * One mode shows the Ids of controls registered with TutorialControlsModel; the other shows the
 * names of showable and hideable controls from TutorialHideableButtonsModel. Turning either mode
 * on switches the other off, subscribes to the matching model's add and remove events and labels
 * everything already present; turning it off unsubscribes and deletes the labels. Labels are
 * clones of a hidden prefab, placed under the prefab's parent at the element's UI camera position.
 * A label's text doubles as its key, so AddView refuses a second label with the same text.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace AstroLords.Tutorial
{
    public class TutorialControlIdsView : MonoBehaviour
    {
        /// <summary>
        /// Kept inactive as a template; each clone copies its parent and local scale.
        /// </summary>
        [SerializeField] private UILabel _labelPrefab;
        private List<UILabel> _views;
        /// <summary>
        /// Static, so the choice outlasts a destroyed instance; Start reapplies it to a new
        /// instance, whose label list starts empty.
        /// </summary>
        private static bool _viewActivated;
        private static bool _showableHideableViewActivated;
        
        public static TutorialControlIdsView Instance { get; private set; }

        private void Awake()
        {
            _labelPrefab.gameObject.SetActive(false);
            Instance = this;
            _views = new List<UILabel>();
        }

        private void Start()
        {
            if (_viewActivated)
            {
                ViewActivated = true;
            }
            
        }

        private void OnDestroy()
        {
            // Unsubscribes from both models whichever mode is on; removing a handler that was
            // never added has no effect.
            if (TutorialControlsModel.Instance != null)
            {
                TutorialControlsModel.Instance.OnControlActivated -= ShowControlLabel;
                TutorialControlsModel.Instance.OnControlDeactivated -= HideControlLabelWithDelays;
            }
            TutorialHideableButtonsModel.OnShowableAdded -= ShowShowable;
            TutorialHideableButtonsModel.OnShowableRemoved -= HideShowable;
            TutorialHideableButtonsModel.OnHideableAdded -= ShowHideable;
            TutorialHideableButtonsModel.OnHideableRemoved -= HideHideable;
            Instance = null;
        }


        private void AddView(string text, Vector2 screenPos)
        {
            // Text is the lookup key in GetView, so a second label with the same text could never
            // be found for removal.
            if (GetView(text) != null)
            {
                Debug.Log(string.Format("WARNING: name {0} cant be shown multiple times", text));
                return;
            }
            
            if (text == "AUTO_EQUIP_BUTTON")
            {
                Debug.Log("hi");
            }
			
			
            UILabel label = (ClassUtils.Instantiate(_labelPrefab.gameObject, false) as GameObject).GetComponent<UILabel>();
            // The clone takes the prefab's parent and scale, so the position passed in is read in
            // the same space as the prefab.
            label.transform.parent = _labelPrefab.transform.parent;
            label.transform.localScale = _labelPrefab.transform.localScale;
            label.text = text;
            label.transform.localPosition = screenPos;
            label.gameObject.SetActive(true);
            _views.Add(label);
        }

        private void RemoveView(string text)
        {
            UILabel view = GetView(text);
            if (view == null)
                return;

            // The entry leaves the list before the GameObject is destroyed, so later lookups by
            // the same text no longer find it.
            _views.Remove(view);
            Destroy(view.gameObject);
        }

		public bool ViewActivated
		{
            get
            {
                return _viewActivated;
            }
            set
            {
                _viewActivated = value;
                if (_viewActivated)
                {
                    // Switching this mode on first turns the showable/hideable mode off, which
                    // unsubscribes its handlers and removes its labels.
                    ShowableHideableViewActivated = false;
                    TutorialControlsModel.Instance.OnControlActivated += ShowControlLabel;
                    TutorialControlsModel.Instance.OnControlDeactivated += HideControlLabelWithDelays;
                    // Controls registered before the mode was turned on are labelled here, since
                    // the event only reports later additions.
                    foreach (var control in TutorialControlsModel.Instance.ActiveControls)
                    {
                        ShowControlLabel(control);
                    }
                }
                else
                {
                    TutorialControlsModel.Instance.OnControlActivated -= ShowControlLabel;
                    TutorialControlsModel.Instance.OnControlDeactivated -= HideControlLabelWithDelays;
                    HideAllViews();
                }
            }
        }

        private void ShowControlLabel(TutorialControl control)
        {
            if (control.PlacedInHierarchy)
            {
                 InitControlLabel(control);
            }
            else
            {
                // A control not yet under a UIRoot is retried once at the end of the frame; if it
                // is still not placed then, InitControlLabel drops it.
                StartCoroutine(WaitingForEndOfFrameAndShowControl(control));
            }
        }

        private IEnumerator WaitingForEndOfFrameAndShowControl(TutorialControl control)
        {
            yield return new WaitForEndOfFrame();
            
            InitControlLabel(control);
        }

        private void InitControlLabel(TutorialControl control)
        {
            // Also catches a control destroyed while the coroutine waited, through Unity's
            // overloaded null check.
            if (control == null)
                return;

            if (!control.PlacedInHierarchy)
                return;

            // Controls with Id -1 never get a label.
            if (control.Id == -1)
                return;
            AddView(control.IdString(), control.GetScreenPos());
        }

        private void HideControlLabelWithDelays(TutorialControl control)
		{
            UILabel label = GetView(control.IdString());
            if (label == null)
            {
                // A missing label can mean its creation is still waiting on the end-of-frame
                // retry, so removal waits two end-of-frames to run after that retry.
                StartCoroutine(WaitingForEndOf2FramesAndHideControl(control));
            }
            else
            {
                HideControlLabel(control);
            }
        }

		private IEnumerator WaitingForEndOf2FramesAndHideControl(TutorialControl control)
        {
            yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
            HideControlLabel(control);
    	}

		private void HideControlLabel(TutorialControl control)
        {
            RemoveView(control.IdString());
        }

        private void HideAllViews()
        {
            // Texts are copied first because RemoveView changes _views, which cannot be modified
            // while it is being enumerated.
            List<string> removeList = new List<string>();
            foreach (var label in _views)
            {
                removeList.Add(label.text);
            }

            foreach (string text in removeList)
            {
                RemoveView(text);
            }
            Debug.Log("All tutorial controls hidden");
        }

        /// <summary>
        /// Linear search by exact text; returns null when no label matches.
        /// </summary>
        private UILabel GetView(string idString)
        {
            foreach (var label in _views)
            {
                if (label.text == idString)
                    return label;
            }
            return null;
        }

        public bool ShowableHideableViewActivated
        {
            get { return _showableHideableViewActivated; }
            set
            {
                _showableHideableViewActivated = value;
                if (_showableHideableViewActivated)
                {
                    // Mirrors ViewActivated: switching this mode on first turns the control-Id
                    // mode off and clears its labels.
                    ViewActivated = false;
                    
                    TutorialHideableButtonsModel.OnShowableAdded += ShowShowable;
                    TutorialHideableButtonsModel.OnShowableRemoved += HideShowable;
                    TutorialHideableButtonsModel.OnHideableAdded += ShowHideable;
                    TutorialHideableButtonsModel.OnHideableRemoved += HideHideable;
                    
                    // Items already in the model are labelled here, since the events only report
                    // later changes.
                    foreach (var item in TutorialHideableButtonsModel.Showables)
                    {
                        ShowShowable(item);
                    }
                    foreach (var item in TutorialHideableButtonsModel.Hideables)
                    {
                        ShowHideable(item);
                    }
                }
                else
                {
                    TutorialHideableButtonsModel.OnShowableAdded -= ShowShowable;
                    TutorialHideableButtonsModel.OnShowableRemoved -= HideShowable;
                    TutorialHideableButtonsModel.OnHideableAdded -= ShowHideable;
                    TutorialHideableButtonsModel.OnHideableRemoved -= HideHideable;

                    foreach (var item in TutorialHideableButtonsModel.Showables)
                    {
                        HideShowable(item);
                    }
                    foreach (var item in TutorialHideableButtonsModel.Hideables)
                    {
                        HideHideable(item);
                    }
                }
            }
        }

        private void ShowShowable(TutorialShowableControl item)
        {
            if (item == null ||
                item.transform == null ||
                item.transform.parent == null)
            {
                return;
            }

            // Items whose parent is inactive in the hierarchy get no label. The position uses a
            // zero shift, so the label sits at the transform's own pivot.
            if (item.transform.parent.gameObject.activeInHierarchy)
            {
                AddView(item.ShowableName, TutorialControl.UITransformCooToScreen(item.transform));
            }
        }

        private void HideShowable(TutorialShowableControl item)
        {
            // Removal is keyed by the showable's name, so it removes whichever label carries that
            // text.
            RemoveView(item.ShowableName);
        }

        private void ShowHideable(TutorialHideableControl item)
        {
            if (item.transform.parent.gameObject.activeInHierarchy)
            {
                AddView(item.HideableName, TutorialControl.UITransformCooToScreen(item.transform));
            }
        }

        private void HideHideable(TutorialHideableControl item)
        {
            RemoveView(item.HideableName);
        }
    }
}
