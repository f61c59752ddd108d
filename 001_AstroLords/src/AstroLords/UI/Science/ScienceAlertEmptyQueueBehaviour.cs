/*
 * Shows an alert view while no research is active and keeps it in step with science storage
 * updates.
 */
using AstroLords.Configs;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Science
{
    public class ScienceAlertEmptyQueueBehaviour : MonoBehaviour
    {

        [SerializeField]
        private GameObject _alertView;

        [SerializeField]
        private UITable _table;
        public void OnEnable()
        {
            ScienceService.OnScienceStorageUpdated += OnScienceStorageUpdated;
            // The handler is called right away so the alert is correct the moment the object is
            // enabled, before any update event arrives.
            OnScienceStorageUpdated();
        }

        public void OnDisable()
        {
            ScienceService.OnScienceStorageUpdated -= OnScienceStorageUpdated;
        }

        private void OnScienceStorageUpdated()
        {
            GameObjectUtils.setActive(_alertView, !ScienceService.instance.hasActiveResearch);
            if (_table != null)
            {
                // The table is repositioned because showing or hiding the alert changes its
                // layout.
                _table.Reposition();
            }
        }
	}
}
