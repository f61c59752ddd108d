/*
 * Lazily created singleton, not a MonoBehaviour, that records which tutorial controls are enabled
 * and passes their presses, input submissions and drags on to listeners. Each control is stored in
 * a per-Id list, so several controls can share an Id when their names differ, and in a flat list
 * kept in registration order. AddControl rejects a control equal to one already registered under
 * its Id and raises OnControlActivated only for accepted ones. RemoveControl raises
 * OnControlDeactivated before taking the control out of both collections.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace AstroLords.Tutorial
{
    public class TutorialControlsModel
    {
        public event Action<TutorialControl> OnControlActivated;
        public event Action<TutorialControl> OnControlDeactivated;

        public event Action<int,string> OnButtonPressedEvent;
        public event Action<int, string, string> OnInputSubmitEvent;
        public event Action<int, string, Transform> OnControlDraggedEvent;

        public static string TutorialVersion { get; private set;}

        public static void SetTutorialVersion(string version)
        {
            TutorialVersion = version;
        }

        private static TutorialControlsModel _instance;


        /// <summary>
        /// Maps each Id to the controls with that Id. Lists emptied by RemoveControl stay in the
        /// dictionary, and GetControl and ToString allow for that.
        /// </summary>
        private Dictionary<int, List<TutorialControl>> _activeControls;
        /// <summary>
        /// The same controls in registration order, exposed through ActiveControls.
        /// </summary>
        private List<TutorialControl> _activeControlsList;

        public static TutorialControlsModel Instance
        {
            get
            {
                // Created on first access; the constructor is private, so this is the only
                // instance.
                if (_instance == null)
                    _instance = new TutorialControlsModel();
                return _instance;
            }
        }
        
        public void ForceUpdateIsClickable()
        {
            // Resets the clickability cache on every registered control, so each one's next
            // IsClickable read recomputes.
            foreach (var control in _activeControlsList)
            {
                control.ForceUpdateIsClickable();
            }
        }
        
        

        private TutorialControlsModel()
        {
            _activeControls = new Dictionary<int, List<TutorialControl>>();
            _activeControlsList = new List<TutorialControl>();
        }

        public IEnumerable<TutorialControl> ActiveControls
        {
            get { return _activeControlsList; }
        }

        public bool AddControl(TutorialControl control)
        {
            List<TutorialControl> controls;
            if (_activeControls.ContainsKey(control.Id))
            {
                controls = _activeControls[control.Id];
            }
            else
            {
                controls = new List<TutorialControl>();
                _activeControls.Add(control.Id, controls);
            }

            #region check from TutorialControl.Equals()
            // Uses TutorialControl.Equals, so only the same Id with the same name (null and empty
            // alike) counts as a duplicate; a duplicate is not added and no event fires.
            foreach (TutorialControl c in controls)
            {
                if (c.Equals(control))
                    return false;
            }
            #endregion Check from TutorialControl.Equals()

            controls.Add(control);
            _activeControlsList.Add(control);

            if (OnControlActivated != null)
                OnControlActivated(control);

            return true;
        }

        public void RemoveControl(TutorialControl control)
        {
            // An Id that was never registered is ignored.
            if (!_activeControls.ContainsKey(control.Id))
                return;

            // Raised before removal, so handlers still find the control in ActiveControls.
            if (OnControlDeactivated != null)
                OnControlDeactivated(control);
            
            // List.Remove compares with the overridden Equals, so it removes the first entry with
            // the same Id and name.
            _activeControls[control.Id].Remove(control);
            _activeControlsList.Remove(control);
       }

        public TutorialControl GetControl(int id, string name = null)
        {
            if (!_activeControls.ContainsKey(id))
                return null;

            // With no name, the first control registered under that Id is returned.
            if (String.IsNullOrEmpty(name))
            {
                if (_activeControls[id].Count == 0)
                    return null;

                return _activeControls[id][0];
            }

            foreach (var control in _activeControls[id])
            {
                if (control.Name == name)
                    return control;
            }

            return null;
        }

        public IEnumerable<TutorialGoToSceneButton> GetGoToSceneButtons()
        {
            List<TutorialGoToSceneButton> controls = new List<TutorialGoToSceneButton>();
            foreach (TutorialControl control in _activeControlsList)
            {
                TutorialGoToSceneButton c = control as TutorialGoToSceneButton;
                if (c != null)
                    controls.Add(c);
            }

            return controls;
        }

        public override string ToString()
        {
            string str = "active control ids = ";
            // Example: Id 5 with two controls, Id 7 with one and Id 9 emptied give "active control
            // ids = 5 (2), 7, ", with keys in dictionary enumeration order.
            foreach (int key in _activeControls.Keys)
            {
                int count = _activeControls[key].Count;
                if (count > 1)
                    str += String.Format("{0} ({1}), ", key, count);
                else if (count == 1)
                    str += key + ", ";
            }

            return str;
        }

        public void OnControlPressed(TutorialButtonControl control)
        {
            // Forwards the pressed control's Id and name; nothing happens when there are no
            // subscribers.
            if (OnButtonPressedEvent != null)
            {
                OnButtonPressedEvent(control.Id, control.Name);
            }
        }

        public void OnInputSubmit(TutorialInputControl control)
        {
            if (OnInputSubmitEvent != null)
            {
                OnInputSubmitEvent(control.Id, control.Name, control.Value);
            }
        }

        public void OnControlDragged(TutorialDraggableControl control)
        {
            if (OnControlDraggedEvent != null)
            {
                OnControlDraggedEvent(control.Id, control.Name, control.transform);
            }
        }
    }
}
