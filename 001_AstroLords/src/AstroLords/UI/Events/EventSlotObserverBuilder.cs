/*
 * Renders one event row from a BaseEventItemData and handles its buttons. Build fills the brief
 * block (advisor, title, date), the expandable tweener (description, source picture, footer sized
 * to the text), the user block (name and avatar) and the union-offer or counter-espionage buttons,
 * then raises OnEventShown after a short delay. Button handlers call EventService and
 * DiplomacyService, and checkbox changes go back to the EventsTableObserverBuilder passed to
 * Build. While enabled the row listens to DiplomacyService.OnDiplomacyChange and rebuilds
 * union-offer rows when it fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Events
{
    public class EventSlotObserverBuilder : BaseObserverBuilder<EventsModel>, EditModeView.IItem
    {
        /// <summary>
        /// Smallest depth of the footer below the description, so a short description still gets a
        /// 150-unit tweener body.
        /// </summary>
        private const int DEFAULT_TWEENER_HEIGHT = 150;

        public GameObject tweenButton;
        [SerializeField] private UISprite _advisorIcon;
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _date;

        [SerializeField] public UICheckbox _checkBox;
        // tweener
        [SerializeField] private UISprite _advisorBigIcon;
        [SerializeField] private UILabel _description;
        [SerializeField] private UISprite _sourceIcon;
        [SerializeField] private UISlicedSprite _sourceInfoIcon;
        [SerializeField] private GameObject _userBlock;
        [SerializeField] private UILabel _username;
        [SerializeField] private UITexture _userAvatar;
        [SerializeField] private GameObject _footer;
        [SerializeField] private UISlicedSprite _tweenerBodyBackgroundSprite;

        /// <summary>
        /// Static, so one subscriber hears every row; both pass the event id, OnEventShown also the
        /// tween button.
        /// </summary>
        public static Action<String, GameObject> OnEventShown;
        public static Action<String> OnEventTweenButtonPressed;

        public bool IsChecked = false;
        /// <summary>
        /// Set by Build; the button handlers, EventId and the delayed OnEventShown all read it.
        /// </summary>
        private BaseEventItemData _data;
        [SerializeField] private GameObject _respondToUnionParent;
        [SerializeField] private WaitingArrowWithBlackout _acceptUnionWaiting;
        [SerializeField] private WaitingArrowWithBlackout _denyUnionWaiting;
        private EventsTableObserverBuilder _eventsView;

        private bool _destroyed;

        public String EventId
        {
            get { return _data.eventInfo.id; }
        }
        
        public override void InitWithModel(EventsModel model)
        {
            base.InitWithModel(model);
        }

        public override void Dealloc()
        {
            base.Dealloc();
        }

        /// <summary>
        /// Both waiting arrows are hidden first because OnDiplomacyChanged calls Build again on a
        /// live row. HandleUserBlock runs after HandleTweenerBlock and overrides the source icon
        /// visibility set there.
        /// </summary>
        public void Build(BaseEventItemData data, EventsTableObserverBuilder eventsView)
        {
            this._eventsView = eventsView;

            if (_acceptUnionWaiting != null)
                _acceptUnionWaiting.Hide();
            if (_denyUnionWaiting != null)
                _denyUnionWaiting.Hide();
            _data = data;

            HandleBriefBlock(data);
            HandleTweenerBlock(data);
            HandleUserBlock(data);
            HandleUnionOfferAndCounterEspionage(data.eventInfo);

            if (_checkBox != null)
                _checkBox.isChecked = data.eventInfo.IsChecked;
            if (tweenButton != null)
            {
                // The coroutine runs on a shared MonoBehaviour rather than on this row, so after
                // the 0.5 s wait it checks that the row still exists and is active before raising
                // OnEventShown.
                MonoBehaviourInstance.Instance.StartCoroutine(WaitAndFireEventShown());
            }
        }

        private IEnumerator WaitAndFireEventShown()
        {
            yield return new WaitForSeconds(0.5f);
            if (OnEventShown != null && gameObject != null && gameObject.activeInHierarchy)
                OnEventShown(_data.eventInfo.id, tweenButton);
        }

        private void HandleBriefBlock(BaseEventItemData buildData)
        {
            // A row without a title label skips the whole brief block, advisor icon included.
            if (_title == null)
                return;
            _advisorIcon.spriteName = AtlasManager.GetAdvisorPicName(buildData.localizationInfo.Advisor);
            if (_advisorBigIcon != null)
            {
                _advisorBigIcon.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(_advisorBigIcon, 120, 120);
            }
            _title.text = buildData.localizationInfo.Title;
            if (_date != null)
                _date.text = DateUtils.getDateWithTime(buildData.eventInfo.time);
        }

        private void HandleTweenerBlock(BaseEventItemData buildData)
        {
            if (_advisorBigIcon)
                _advisorBigIcon.spriteName = AtlasManager.GetAdvisorPicName(buildData.localizationInfo.Advisor);
            if (_description != null)
                _description.text = buildData.localizationInfo.Description;
            if (_sourceIcon != null)
            {
                if (!String.IsNullOrEmpty(buildData.GetAssociatedPicName()))
                {
                    _sourceIcon.gameObject.SetActive(true);
                    _sourceIcon.atlas = AtlasManager.GetAtlasByName(buildData.GetAssociatedPicAtlas());
                    _sourceIcon.spriteName = buildData.GetAssociatedPicName();
                    _sourceIcon.MakePixelPerfect();
                }
                else
                {
                    _sourceIcon.gameObject.SetActive(false);
                }
                NGUIUtils.ClampSpriteScaleRelatively(_sourceIcon, 126, 126);
            }
            if (_sourceInfoIcon != null)
            {
                _sourceInfoIcon.gameObject.SetActive(false);
            }
            if (_description != null)
            {
                // The footer goes below the description: its y minus relativeSize.y times the font
                // size, but at least DEFAULT_TWEENER_HEIGHT down. A label at -40 with
                // relativeSize.y 8 and size 20 gives -200; with relativeSize.y 2 it gives -80,
                // clamped to -150. The background's y scale then becomes 200 or 150.
                float footerYPosition = (_description.transform.localPosition.y - _description.relativeSize.y * _description.font.size);
                footerYPosition = Mathf.Min(-DEFAULT_TWEENER_HEIGHT, footerYPosition);

                var footerPos = new Vector3(0, footerYPosition, 0);
                if (_footer != null)
                {
                    _footer.transform.localPosition = footerPos;
                }
                if (_tweenerBodyBackgroundSprite != null)
                {
                    var res = new Vector3(_tweenerBodyBackgroundSprite.transform.localScale.x, Math.Abs(footerYPosition),
                        _tweenerBodyBackgroundSprite.transform.localScale.z);
                    _tweenerBodyBackgroundSprite.transform.localScale = res;
                }
            }
        }

        private void HandleUserBlock(BaseEventItemData data)
        {
            var eventInfo = data.eventInfo;
            // The user block is shown only when the event has a username and no associated
            // picture; otherwise the picture, if any, is shown instead.
            if (String.IsNullOrEmpty(eventInfo.username) || !String.IsNullOrEmpty(data.GetAssociatedPicName()))
            {
                if (_sourceIcon != null)
                    _sourceIcon.gameObject.SetActive(!String.IsNullOrEmpty(data.GetAssociatedPicName()));
                if (_userBlock != null)
                    _userBlock.SetActive(false);
                return;
            }

            if (_sourceIcon != null)
                _sourceIcon.gameObject.SetActive(false);
            if (_userBlock != null)
                _userBlock.SetActive(true);
            if (_username != null)
            {
                _username.text = eventInfo.username;
                PlayerShortInfoManager.GetAvatar(eventInfo.username, _userAvatar, null);
                // Players whose type is not USER get the ALIEN_ASTEROID text before their name.
                if (eventInfo.playerType == AstroLords.Domain.Diplomacy.PlayerType.USER)
                    _username.text = eventInfo.username;
                else
                    _username.text = AstroLordsLocalization.getValue("ALIEN_ASTEROID") + " " + eventInfo.username;
            }
        }

        private void HandleUnionOfferAndCounterEspionage(Domain.Events.BaseEventInfo info)
        {
            // One button block serves two cases: a UNION_OFFER whose sender still has a pending
            // offer, and a START_SABOTAGE event, where it offers counter-espionage.
            bool showAccepButtonsBlock = info.type == Domain.Events.EventsType.UNION_OFFER &&
                                         DiplomacyService.instance.HasUnionOfferFrom(info.username);
            bool showCountererspionageButton = info.type == Domain.Events.EventsType.START_SABOTAGE;
            GameObjectUtils.setActive(_respondToUnionParent, showAccepButtonsBlock || showCountererspionageButton);  
        }

        private void onUserAvatarDownloaded(UnityEngine.Texture texture, string avatarOwnerName)
        {
            if (this == null || _userAvatar == null)
                return;
            if (_destroyed)
                return;
            _userAvatar.material = new Material(_userAvatar.shader);
            _userAvatar.mainTexture = texture;
        }

        private void OnDestroy()
        {
            _destroyed = true;
        }

        /************  BUTTON HANDLERS ************/

        public void onEventDeleteClick()
        {
            // Deletes the event through the service and then reopens the events tab.
            EventService.instance.deleteEvent(_data.eventInfo.id);
            EventsQuestsView.Instance.OnEventsTabPressed();
        }

        /// <summary>
        /// For a union offer, shows the accept spinner, sends the acceptance and deletes the event
        /// without waiting for the reply. For a sabotage event, opens counter-espionage against the
        /// sender, or shows an error alert when the shown base has no spies.
        /// </summary>
        public void onBtnAcceptUnionClick()
        {
            if (_data.eventInfo.type == Domain.Events.EventsType.UNION_OFFER)
            {
                _acceptUnionWaiting.ShowWaiting();
                DiplomacyService.instance
                    .UnionRespondToOffer(_data.eventInfo.username, true, _acceptUnionWaiting.Hide)
                    .AddResponder(new Responder(OnUnionOfferRespond));
                EventService.instance.deleteEvent(_data.eventInfo.id);
            }

            if (_data.eventInfo.type == Domain.Events.EventsType.START_SABOTAGE)
            {
                if (PlayerModel.CurrPlayer.EntitiesCount(EntityType.Spy, BaseView2.ShownBaseId) == 0)
                    PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants
                        .ErrorCodes.NotEnoughSpies);
                else
                    DiplomacyController.showCounterEspionageByUserName(_data.eventInfo.username);
            }
        }

        /// <summary>
        /// Hides both spinners and re-evaluates whether the respond block should still be visible.
        /// </summary>
        private void OnUnionOfferRespond(Response response)
        {
            _acceptUnionWaiting.Hide();
            _denyUnionWaiting.Hide();
            HandleUnionOfferAndCounterEspionage(_data.eventInfo);
        }

        /// <summary>
        /// Declining sends the reply but leaves the event in the list.
        /// </summary>
        public void onBtnNotAcceptUnionClick()
        {
            if (_data.eventInfo.type == Domain.Events.EventsType.UNION_OFFER)
            {
                _denyUnionWaiting.ShowWaiting();
                DiplomacyService.instance.UnionRespondToOffer(_data.eventInfo.username, false, _denyUnionWaiting.Hide)
                    .AddResponder(new Responder(OnUnionOfferRespond));
            }
        }

        /// <summary>
        /// Lets the table store the flag on the event and update its select-all checkbox.
        /// </summary>
        public void onCheckboxClick(bool isChecked)
        {
            _eventsView.OnEventCheckboxChanged(_data, isChecked);
        }

        public void OnTweenPressed()
        {
            if (OnEventTweenButtonPressed != null)
                OnEventTweenButtonPressed(_data.eventInfo.id);
        }

        /// <summary>
        /// Guards against adding OnDiplomacyChanged to the static event twice; subscribing is also
        /// skipped while the component is disabled.
        /// </summary>
        private bool _subscribedToEvent;

        private void OnDisable()
        {
            UnSubscribeDiplomacyChanges();
        }

        private void OnEnable()
        {
            SubscribeDiplomacyChanges();
        }

        private void SubscribeDiplomacyChanges()
        {
            if (_subscribedToEvent)
                return;
            if (!enabled)
                return;
            _subscribedToEvent = true;
            DiplomacyService.OnDiplomacyChange += OnDiplomacyChanged;
        }

        private void UnSubscribeDiplomacyChanges()
        {
            if (!_subscribedToEvent)
                return;
            _subscribedToEvent = false;
            DiplomacyService.OnDiplomacyChange -= OnDiplomacyChanged;
        }

        /// <summary>
        /// Only union-offer rows are rebuilt, so the accept and deny block follows the current
        /// offer state; rows without data or not active in the hierarchy are skipped.
        /// </summary>
        private void OnDiplomacyChanged(DiplomacyService.DiplomacyChangedReason reason)
        {
            if (_data == null || _data.eventInfo == null)
                return;
            if (!enabled || !gameObject.activeInHierarchy)
                return;
            if (_data.eventInfo.type == Domain.Events.EventsType.UNION_OFFER)
            {
                Build(_data, _eventsView);
            }
        }

        /// <summary>
        /// Also drops the static DiplomacyService subscription, which would otherwise keep calling
        /// this row.
        /// </summary>
        protected override void UnregisterEventHandlers()
        {
            base.UnregisterEventHandlers();
            UnSubscribeDiplomacyChanges();
        }

        public void OnDetailsPressed()
        {
            EventsQuestsView.Instance.OnEventDetailsPressed(_data);
        }

        /// <summary>
        /// Returned through Editable to satisfy EditModeView.IItem.
        /// </summary>
        [SerializeField] private EditModeView.EditableView _editable;
        public EditModeView.EditableView Editable { get { return _editable; } }
    }
}
