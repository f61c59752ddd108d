/*
 * Shows one diplomacy relation row with a countdown to its next deadline. handleTime runs on
 * enable, on each data change and once a second through SingleTimer; OnDisable unsubscribes it.
 * getBreakLinkData picks the deadline and its title key by priority. The info and close-info
 * buttons hide and show the player button.
 */
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;


namespace AstroLords.UI.Diplomacy
{
    /// <summary>
    /// An immutable pair: a deadline timestamp and the localization key for the timer title.
    /// </summary>
    public class DiplomacyBreakLinkData
    {
        public readonly long expireAt;
        public readonly string title;

        public DiplomacyBreakLinkData(long expireAt, string title)
        {
            this.expireAt = expireAt;
            this.title = title;
        }
    }

    public class DiplomacyUserObserver : BaseRecursiveDataTypeObserverBehaviour<DiplomacyRelationInfo>
    {
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _goTimeToIcnomingAttack;
        [UnityEngine.SerializeField]
        private UILabel _lblTimeToIncomingAttack;
        [UnityEngine.SerializeField]
        private UILabel _lblTitleTimer;
        [UnityEngine.SerializeField]
        private UnityEngine.BoxCollider _playerButton;
        
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _infoBtn;    [UnityEngine.SerializeField]
        private UnityEngine.GameObject _closeInfoBtn;
        
        /// <summary>
        /// handleTime runs once at once so the timer is right before the first tick arrives.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            handleTime();
			Assets.Scripts.Utilities.SingleTimer.Instance.OnceASecond += handleTime;
            UIEventListener.Get(_infoBtn).onClick += (a)=>
            {
                _playerButton.gameObject.SetActive(false);
            };
            UIEventListener.Get(_closeInfoBtn).onClick += (a)=>
            {
                _playerButton.gameObject.SetActive(true);
            };
        }

		public override void OnDisable()
		{
            Assets.Scripts.Utilities.SingleTimer.Instance.OnceASecond -= handleTime;
            // Assigning null drops every handler on these buttons, not only the lambdas added in
            // OnEnable. Without this, each enable would stack one more pair of handlers.
            UIEventListener.Get(_infoBtn).onClick =null;
            UIEventListener.Get(_closeInfoBtn).onClick =null;
			base.OnDisable();
		}

        protected override void DataHasChanged(string key, DiplomacyRelationInfo data)
        {
            base.DataHasChanged(key, data);
            SetValueToListener(data, gameObject);
			handleTime();
			// The collider is optional here. It is enabled only for PlayerType.USER, so other
			// player types can't be clicked.
			if(_playerButton != null)
            {
				_playerButton.enabled = data.playerType == PlayerType.USER;
            }
        }

		void handleTime()
		{
			var breakLinkData = getBreakLinkData;

			// Remaining time is in serverTick units, and no deadline counts as 0. Example:
			// expireAt 5000 with serverTick 2000 gives 3000, so the timer shows; expireAt 1500
			// gives -500, so it hides.
			long time = breakLinkData == null ? 0 : breakLinkData.expireAt - AppUtils.serverTick;
			
			_goTimeToIcnomingAttack.SetActive(time > 0);
			// When the timer is hidden the labels keep their old text.
			if (time <= 0)
			{
				return;
			}

			_lblTitleTimer.text = AstroLordsLocalization.getValue(breakLinkData.title);
			
			_lblTimeToIncomingAttack.text = time.ToDayHourMinutesSecondsString(3);
		}

		/// <summary>
		/// Priority: a UNION uses its own expireAt; otherwise the nearest outbound incoming attack
		/// from this user; otherwise AgressionInfo expiry; otherwise the earliest dated war base.
		/// Null means no timer.
		/// </summary>
		DiplomacyBreakLinkData getBreakLinkData
		{
            get 
            {
			    if(Data == null)
			    {
				    return null;
			    }

				if (GetData.relationship == DiplomacyRelationship.UNION)
                {
					return new DiplomacyBreakLinkData(GetData.expireAt, "BREAKING_DATE");
				}

				var nearestIncomingAttackMission = PlayerModel.CurrPlayer.Missions.getNearestIncomingAttackFromUser(GetData.userName);

				// Only an attack still moving toward its target counts; returning missions are
				// ignored.
				if (nearestIncomingAttackMission != null && !nearestIncomingAttackMission.isReturning && nearestIncomingAttackMission.isMovingToDestination)
				{
					return new DiplomacyBreakLinkData(nearestIncomingAttackMission.arrivalDate,"BEFORE_THE_ATTACK_LBL");
			    }

				if(GetData is AgressionInfo)
				{
					return new DiplomacyBreakLinkData(GetData.expireAt, "FOR_LOST_LINK_REMAINS");
				}

				if(GetData is WarInfo)
				{
					WarBaseInfo nearestDatedBase = null;
					long nearestExpireAt = long.MaxValue;

					// Bases with expireAt <= 0 have no date and are skipped. Because the test is
					// '>', a tie takes the later entry. Example: 0, 900, 600 gives 600.
					foreach (var baseEntry in (GetData as WarInfo).warBases)
                    {
						if (baseEntry.expireAt <= 0) {
							continue;
						}

						if (baseEntry.expireAt > nearestExpireAt)
                        {
							continue;
						}


						nearestDatedBase = baseEntry;
						nearestExpireAt = nearestDatedBase.expireAt;

					}

					// If no base has a date, the result is null and handleTime hides the timer.
					if(nearestDatedBase == null)
					{
						return null;
					}

					return new DiplomacyBreakLinkData(nearestExpireAt, "FOR_LOST_LINK_REMAINS");
				}

				return null;
            }
        }

    }
}
