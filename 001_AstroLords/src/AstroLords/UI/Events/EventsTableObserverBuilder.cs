/*
 * Lists events newest first in an endless-scroll panel. UpdateData copies and sorts
 * EventsModel.EventItems, and the AppUtils scroll helpers create, reuse and fill
 * EventSlotObserverBuilder rows through view.Build(model, this), so each row can report checkbox
 * changes back here. The table observes the model only between OnEnable and OnDisable. Check state
 * lives in each event's eventInfo.IsChecked and is kept in step with the select-all checkbox; the
 * delete methods gather ids and hand them to EventService.DeleteEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Events
{
    public sealed class EventsTableObserverBuilder : BaseObserverBuilder<EventsModel>
    {
        [SerializeField] private UIDraggablePanel _draggablePanel;
        [SerializeField] private int _pageSize = 5;
        [SerializeField] private EventSlotObserverBuilder _prefabItem;
        [SerializeField] private UIGrid _parent;
        [SerializeField] private UISprite _startScrollHlp;
        [SerializeField] private UISprite _endScrollHlp;

        
        /// <summary>
        /// Current scroll offset into _viewedEventsModel, updated by the scroll helpers through
        /// ref.
        /// </summary>
        private int _currOffset;
        [SerializeField] private UICheckbox _allItemsCheckbox;
        [SerializeField] private RadioButtonController UniqueEventSelectionController;
        private List<BaseEventItemData> _viewedEventsModel;
        private List<EventSlotObserverBuilder > _shownEvents = new List<EventSlotObserverBuilder >();

        private float prevTweenerYSize;
        private float prevTweenerYPos;
        private GameObject prevTweener;

        /// <summary>
        /// Works on a copy, so sorting never reorders the model's own list. Null items sort first,
        /// the rest by descending time: times 10, 30, 20 become 30, 20, 10.
        /// </summary>
        protected override void UpdateData(EventsModel observedData)
        {
            if (observedData == null)
                return;
            
            base.UpdateData(observedData);
            _viewedEventsModel = new List<BaseEventItemData>(observedData.EventItems);
            _viewedEventsModel.Sort((x,y) => {
                if (x == null && y == null)
                    return 0;
                else if (x == null)
                    return -1;
                else if (y == null)
                    return 1;
                else return -1 * (x.eventInfo.time.CompareTo(y.eventInfo.time));
            });
            
            UpdateList();
            
        }

        private void UpdateList()
        {
            // Edit mode is switched off before the rows are rebuilt for the new data.
            if (_editModeView != null)
            {
                _editModeView.EnableEditMode(false, false);
            }
            
            AppUtils.UpdateEndlessScrollItems(_viewedEventsModel, _shownEvents,
                (model, view) => view.Build(model, this), _prefabItem, _draggablePanel, _parent, ref  _currOffset, _pageSize, true, _startScrollHlp, _endScrollHlp); 
        }

        /// <summary>
        /// Runs every frame, handing the same list, row pool and offset to the scroll helper.
        /// </summary>
        private void Update()
        {
            AppUtils.UpdateEndlessScroll(_viewedEventsModel, _shownEvents,
          (model, view) => view.Build(model, this), _prefabItem, _draggablePanel, _parent, ref  _currOffset, _pageSize, true, false);
        }
        
        /// <summary>
        /// Hides the template row, shows the current data before observing the model, and gives
        /// edit mode a callback that lists the rows on screen at the moment it is called.
        /// </summary>
        private void OnEnable()
        {
            _prefabItem.gameObject.SetActive(false);
            UpdateData(observedData);
            model.AddObserver(this);

            if (_editModeView != null)
            {
                _editModeView.Init(
                    () => _shownEvents.ConvertAll<EditModeView.IItem>(x => x),
                    OnDeleteEvents);
            }
            
        }

        private void OnDisable()
        {
            model.RemoveObserver(this);
        }

        /// <summary>
        /// Clears and releases both lists before the base cleanup.
        /// </summary>
        public override void Dealloc()
        {
            
            _shownEvents.Clear();
            _shownEvents = null;
            _viewedEventsModel = null;
            base.Dealloc();
        }

        protected override void RegisterEventHandlers()
        {

        }

        protected override void UnregisterEventHandlers()
        {
            
        }

        private void Start()
        {
            EventService.OnEventsChange += Reset;
        }

        /// <summary>
        /// Forgets the remembered tweener position and size; Start hooks it to
        /// EventService.OnEventsChange.
        /// </summary>
        public void Reset()
        {
            prevTweener = null;
            prevTweenerYPos = 0;
            prevTweenerYSize = 0;
        }
        
        /// <summary>
        /// Set while the code itself changes checkboxes, so the change callbacks fired by those
        /// assignments return early instead of recursing.
        /// </summary>
        private bool _programaticallChangingCheckboxes = false;

        /// <summary>
        /// Applies the select-all state to the rows on screen and to every listed event, including
        /// those without a built row.
        /// </summary>
        public void OnAllEventsCheckboxChanged()
        {
            if (_programaticallChangingCheckboxes)
                return;
            _programaticallChangingCheckboxes = true;
            foreach (var eventView in _shownEvents)
            {
                eventView._checkBox.isChecked = _allItemsCheckbox.isChecked;
            }
            foreach (var eventData in _viewedEventsModel)
            {
                eventData.eventInfo.IsChecked = _allItemsCheckbox.isChecked;
            }
            _programaticallChangingCheckboxes = false;
        }

        /// <summary>
        /// The flag is stored before the guard so rows still record their state during a
        /// select-all. The select-all box ends checked only when every event is checked: with 3
        /// events and 2 checked it is cleared, and an empty list also clears it.
        /// </summary>
        public void OnEventCheckboxChanged(BaseEventItemData eventInfo, bool isChecked)
        {
            eventInfo.eventInfo.IsChecked = isChecked;
            if (_programaticallChangingCheckboxes)
                return;

            bool foundChecked = false;
            bool foundUnchecked = false;
            foreach (var eventData in _viewedEventsModel)
            {
                if (eventData.eventInfo.IsChecked)
                {
                    foundChecked = true;
                    continue;
                }
                foundUnchecked = true;
            }
            _programaticallChangingCheckboxes = true;
            _allItemsCheckbox.isChecked = foundChecked && !foundUnchecked;
            _programaticallChangingCheckboxes = false ;
        }

        /// <summary>
        /// Sends the ids of all checked listed events for deletion, with no completion callback.
        /// </summary>
        public void DeleteCheckedEvents()
        {
            List<string> idsToDelete = new List<string>();
            foreach (var showedEvent in _viewedEventsModel)
            {
                if (!showedEvent.eventInfo.IsChecked)
                    continue;
                idsToDelete.Add(showedEvent.eventInfo.id);
            }

            EventService.DeleteEvents(idsToDelete, null);
        }

        [SerializeField] private EditModeView _editModeView;
        
        /// <summary>
        /// Maps the selected edit-mode items back to their event ids and passes onResponse through
        /// to the service.
        /// </summary>
        private void OnDeleteEvents(List<EditModeView.IItem> itemsToDelete, Action<bool> onResponse)
        {
            List<string> idsToDelete = new List<string>();
            foreach (var o in itemsToDelete)
            {
                var eventSlot = o as EventSlotObserverBuilder;
                idsToDelete.Add(eventSlot.EventId);
            }

            EventService.DeleteEvents(idsToDelete, onResponse);
        }

        [SerializeField] private WaitingArrowWithBlackout _deleteAllWaiting;
        /// <summary>
        /// Asks for confirmation showing the number of listed events; once confirmed, shows the
        /// spinner, deletes every listed event and hides the spinner when the reply arrives,
        /// whether or not it succeeded.
        /// </summary>
        public void OnDeleteAllPressed()
        {
            ConfirmationPopup.Show(
                (confirmed) =>
                {
                    if (!confirmed)
                        return;
                    _deleteAllWaiting.ShowWaiting();
                    List<string> idsToDelete = new List<string>();
                    foreach (var showedEvent in _viewedEventsModel)
                    {
                        idsToDelete.Add(showedEvent.eventInfo.id);
                    }

                    EventService.DeleteEvents(idsToDelete, success => { _deleteAllWaiting.Hide(); });
                },
                String.Format(AstroLordsLocalization.getValue("DELETE_ALL_EVENTS_BY_FILTER_CONFIRMATION"), 
                    _viewedEventsModel.Count));
        }
    }
}
