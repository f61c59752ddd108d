/*
 * A daily-reward popup that shows up to five slot-machine reels, spins them to server-chosen
 * prizes, and lets the player reroll, unlock another day, multiply the result and collect. Show or
 * SetOpenedDay builds a reel per winning prize from random filler prizes; Rotate starts every
 * reel; Update drives the reels and the multiplier highlight each frame until all reels stop and
 * the buttons switch. Reroll, day-activation and collect go through DailyPrizeController, whose
 * static events call back into this view while it is enabled. Instance is set only between
 * OnEnable and OnDisable, and the nested prizes read prefabs through it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;
using System.Collections;
using AstroLords.Managers.InformationPopup;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.UI.DailyPrize
{
	public class DailyPrizeView : PopupNoParameters
	{
		#region Inner classes
		/// <summary>
		/// Base type for one reel cell: it knows its entity type, picks its prefab from the view
		/// and builds its own item view. Subclasses add how the value is displayed and granted.
		/// </summary>
		public abstract class Prize
		{
			#region Members
			
			protected EntityType _entity;
			
			#endregion
			
			#region Constructors
			
			public Prize(EntityType entity)
			{
				_entity = entity;
			}
			
			#endregion
			
			#region Properties...
			public EntityType Entity
			{
				get { return _entity; }
			}
			/// <summary>
			/// Evaluated on every access through the static GetPrizePrefabForEntity, which reads
			/// DailyPrizeView.Instance, so it only works while the view is enabled.
			/// </summary>
			public GameObject Prebab
			{
				get
				{
					return GetPrizePrefabForEntity(_entity);
				}
			}
			public GameObject Instance
			{
				get;
				private set;
			}
			#endregion

			#region Methods
			
			/// <summary>
			/// Instantiates the prefab under parent at height times ind, so consecutive calls that
			/// share ind stack cells one cell apart. ind is then incremented for the caller's next
			/// cell. The name gets a three-digit index prefix, e.g. ind 7 gives "007" plus the
			/// prefab name, which keeps children sorted in cell order.
			/// </summary>
			public virtual DailyPrizeItemView AddToSlotView(float height, Transform parent, bool saveInstance, ref int ind)
			{
				GameObject panel = ClassUtils.Instantiate(Prebab, false) as GameObject;
				panel.transform.parent = parent;
				panel.transform.localScale = Vector3.one;
				panel.transform.localPosition = Vector3.up * height * ind;
				panel.name = ind.ToString("000") + panel.name;
				ind++;
				
				if (saveInstance)
					Instance = panel;
				
				return panel.GetComponent<DailyPrizeItemView>();
			}
			
			public override string ToString()
			{
				return string.Format("daily prize = {0}", Prebab);
			}
			
			#endregion

			#region Advanced methods...
			/// <summary>
			/// Fallback for prize kinds that do not override granting; it only logs an error.
			/// </summary>
			public virtual void GiveToPlayer(int multiplier)
			{
				Debug.LogError("GiveToPlayer not implemented for prize = " + _entity.ToString());
			}
			#endregion
		}
		
		/// <summary>
		/// A prize given as a count of an entity, such as a resource amount.
		/// </summary>
		public class EnumeratedPrize : Prize
		{
			#region Members
			
			private int _amount;
			
			#endregion
			
			#region Properties
			
			public int Amount {
				get { return _amount; }
			}
			
			#endregion
			
			#region Construtors
			
			public EnumeratedPrize(EntityType entity, int amount) : base(entity)
			{
				_amount = amount;
			}
			
			#endregion
			
			#region Methods
			
			/// <summary>
			/// The displayed count is the base amount times the controller's current
			/// TotalMultiplier. For example, 50 with a multiplier of 2 shows 100.
			/// </summary>
			public override DailyPrizeItemView AddToSlotView(float height, Transform parent, bool saveInstance, ref int ind)
			{
				DailyPrizeItemView instance = base.AddToSlotView(height, parent, saveInstance, ref ind);
				instance.ShowEnumerable(_entity, _amount * DailyPrizeController.Instance.TotalMultiplier);
				return instance;
			}
			
			public override string ToString()
			{
				return string.Format("daily prize = {1} of {0}", _entity.ToString(), _amount);
			}

			#endregion

			#region Advanced methods...
			/// <summary>
			/// Adds amount times the given multiplier to the current player, against the base
			/// returned for index 0.
			/// </summary>
			public override void GiveToPlayer(int multiplier)
			{
				PlayerModel.CurrPlayer.AddToEntitiesCount(_entity, _amount * multiplier, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
			}
			#endregion
		}
		
		/// <summary>
		/// A prize that is one specific card, shown by its entity type and card name rather than a
		/// count.
		/// </summary>
		public class IdentifiablePrize : Prize
		{
			#region Fields
			private CardModel _item;
			#endregion

			#region Constructors
			
			public IdentifiablePrize(CardModel item) : base(item.EnhancementCardType)
			{
				_item = item;
			}
			
			#endregion
			
			#region Methods
			
			public override DailyPrizeItemView AddToSlotView(float height, Transform parent, bool saveInstance, ref int ind)
			{
				DailyPrizeItemView instance = base.AddToSlotView(height, parent, saveInstance, ref ind);
				instance.ShowIdentifyable(_item.EnhancementCardType, _item.name);
				return instance;
			}
			
			public override string ToString()
			{
				return string.Format("daily prize = {1} of {0}", _entity.ToString(), _item.name);
			}

			#endregion

			#region Advanced methods...
			public override void GiveToPlayer(int multiplier)
			{
			}
			#endregion
		}

		/// <summary>
		/// One vertical reel. The prize list is padded with a wrap-around copy at each end. Its
		/// grid is scrolled by a rotation value measured in cell heights, until the real prize's
		/// cell lines up.
		/// </summary>
		private class SlotMachiene
		{
			#region Fields
			private List<Prize> ShownPrizes;
			private List<DailyPrizeItemView> PrizeViews;
			private int _realPrizeInd;
			private UIGrid _grid;
			#endregion

			#region Constructor
			/// <summary>
			/// Clears the grid, pads and lays out the cells, and either parks the grid ready to
			/// spin or places it straight on the winning cell when showPrizeImmediately is true.
			/// </summary>
			public SlotMachiene(List<Prize> prizes, int realPrizeInd, UIGrid grid, bool showPrizeImmediately)
			{
				// Init grid
				_grid = grid;
				
				Transform gridTransform = _grid.transform;

				// Destroy is deferred until the end of the frame, so each child is also unparented
				// here; otherwise the child count would not drop and the loop would not end.
				while (gridTransform.GetChildCount() > 0)
				{
					GameObject.Destroy(gridTransform.GetChild(0).gameObject);
					gridTransform.GetChild(0).parent = null;
				}
				
				// Create ShownPrizes;
				
				ShownPrizes = prizes;
				// The list passed in is modified in place. The last prize is copied to the front,
				// and then the original first prize (now at index 1) is copied to the end. For
				// example, [A,B,C] becomes [C,A,B,C,A], so the strip looks continuous when it
				// wraps. Because of the front insert, every original index shifts by one, which is
				// why realPrizeInd gets +1.
				ShownPrizes.Insert(0, ShownPrizes[ShownPrizes.Count - 1]);
				ShownPrizes.Add(ShownPrizes[1]);
				_realPrizeInd = realPrizeInd + 1;
				
				_grid = grid;
				
				PrizeViews = new List<DailyPrizeItemView>();

				int x = 0;
				foreach(Prize prize in ShownPrizes)
				{
					DailyPrizeItemView newPrizeView = prize.AddToSlotView(grid.cellHeight, gridTransform, true, ref x);
					PrizeViews.Add(newPrizeView);
					if (showPrizeImmediately)
						newPrizeView.ShowCount();
				}
				
				if (!showPrizeImmediately)
				{
					// A spinning reel starts with the grid one cell up. Note that the first
					// Update, with zero speed and a zero target, still snaps the grid to
					// GetGridLocalPos(0) without raising any event.
					gridTransform.localPosition = Vector3.up * _grid.cellHeight;
				}
				else
				{
					// Zero loops gives a target of (realPrizeInd - 1) cells, so the winner is
					// shown at once and Update sees nothing left to rotate.
					_currRotation = _targetRotation = CalcTargetRotation(0);
					
					_grid.GetGameObject().transform.localPosition = GetGridLocalPos(_currRotation);
				}
			}
			#endregion

			#region Fields, properties and events
			public event System.Action OnStoppedRotating;
			#endregion

			#region Methods
			private float _currRotation;
			private float _targetRotation;
			private float _rotationSpeed;
			
			/// <summary>
			/// The distance to travel: loops full turns of the unpadded list (Count - 2 cells),
			/// plus the offset to the real prize. With 12 padded cells, a real index of 5 and 3
			/// loops, that is (3*10 + 4) = 34 cell heights.
			/// </summary>
			private float CalcTargetRotation(int loops)
			{
				return (loops * (ShownPrizes.Count - 2) + _realPrizeInd - 1) * _grid.cellHeight;
			}

			/// <summary>
			/// Restarts the reel from rotation zero. Only Update moves it, at speed units per
			/// second, until the target is reached.
			/// </summary>
			public void Rotate(float speed, int loops)
			{
				_rotationSpeed = speed;
				
				_targetRotation = CalcTargetRotation(loops);
				
				_currRotation = 0;
				
				IsRotating = true;
			}
			
			/// <summary>
			/// Wraps the rotation to one turn and adds one cell for the leading copy. Continuing
			/// the example, 34h % 10h = 4h, plus h gives 5h, and the grid moves down by 5h. That
			/// brings the cell laid out at 5h (the real prize) to the grid's zero point.
			/// </summary>
			private Vector3 GetGridLocalPos(float currRotation)
			{
				currRotation %= _grid.cellHeight * (ShownPrizes.Count - 2);
				currRotation += _grid.cellHeight;
				
				return -Vector3.up * currRotation;
			}
			
			/// <summary>
			/// Runs every frame even when the reel is idle. Once the rotation reaches the target,
			/// it is clamped there. The stop sound, OnStoppedRotating and the count reveal fire
			/// only on the first frame after a Rotate, because IsRotating guards them.
			/// </summary>
			public void Update()
			{
				_currRotation += _rotationSpeed * Time.deltaTime;
				if (_currRotation < _targetRotation)
				{
					_grid.GetGameObject().transform.localPosition = GetGridLocalPos(_currRotation);
				}
				else
				{
					_currRotation = _targetRotation;
					_grid.GetGameObject().transform.localPosition = GetGridLocalPos(_currRotation);

					if (IsRotating)
					{
						IsRotating = false;
						SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyFinishRotateOneRes);
						if(OnStoppedRotating != null)
						{
							OnStoppedRotating();
						}
						
						foreach(DailyPrizeItemView view in PrizeViews)
							view.ShowCount();
					}
				}
			}
			
			public bool IsRotating
			{
				get;
				private set;
			}

			/// <summary>
			/// Only enumerated prizes are redrawn. Identifiable prizes have no amount to multiply,
			/// so they get no effect and no sound. The amount is recomputed from the controller's
			/// TotalMultiplier, so this must run after the multiplier has been updated.
			/// </summary>
			public void ShowPrizeMultiplyResult(bool multiplied, GameObject effectPrefab)
			{
				DailyPrizeItemView itemView = PrizeViews[_realPrizeInd];
				Prize prize = ShownPrizes[_realPrizeInd];
				EnumeratedPrize enumPrize = prize as EnumeratedPrize;
				if (enumPrize != null)
				{
					itemView.ShowEnumerable(prize.Entity, enumPrize.Amount * DailyPrizeController.Instance.TotalMultiplier);
					itemView.ShowCount();

					GameObject effect = NGUITools.AddChild(itemView.gameObject, effectPrefab, true);
					effect.SetActive(true);
					
					if (multiplied)
					{
						SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyOneResSuccess);
					}
					else
					{
						SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyOneResFail);
					}
				}
			}
			#endregion
		}
		#endregion

		#region Fields
		/// <summary>
		/// Size of the reel array. Prize lists longer than this, or longer than _slotParentGrids,
		/// cannot be shown.
		/// </summary>
		private const int SlotMachienesCount = 5;

		/// <summary>
		/// Days are numbered 1 to MaxOpenedDay. Price tables are indexed with day - 1.
		/// </summary>
		private const int MaxOpenedDay = 5;

		/// <summary>
		/// One grid per reel. Grid x shows prizes[x].
		/// </summary>
		public List<UIGrid> _slotParentGrids;

		public GameObject prizePrefabsParent;

		public GameObject prizeOfficersPrefab;
		public GameObject prizeCountablePrefab;

		public UILabel dailyPrizeLabel;
		public string _currentDayLabelKey;

		public string _ActivateKey;

		public string _rerollConfirmaionKey;
		public string _activateConfirmationKey;

		public UILabel currentDayLabel;
		public UILabel currentDayLabel2;

		public List<UILabel> dayStateLabel;
		public List<UISprite> dayStateBlackout;
		public List<UISprite> dayStateShineness;
		public List<UISprite> dayStateEmptyCellSprite;
		public List<Collider> dayStateActivateButtons;

		public List<UILabel> dayActivateLabel;
		public List<GameObject> dayActivateButton;

		public List<UILabel> multiplierPrices;

		public GameObject rollButton;
		public GameObject rerollButton;
		public GameObject collectButton;
		public GameObject rerollButtonDim;

		[SerializeField]
		private WaitingArrowWithBlackout _collectWaiting;
		
		/// <summary>
		/// Cells per reel before the wrap-around copies: ItemsInSlotCount - 1 random fillers plus
		/// the winner.
		/// </summary>
		[SerializeField]
		private int ItemsInSlotCount = 10;
		
		private SlotMachiene[] _slotMachienes;
		private bool _isRotating = false;
		/// <summary>
		/// The winning prizes for the current reels, one per reel. Their count drives every
		/// per-reel loop.
		/// </summary>
		private List<Prize> _prizesToWinAfterRotate;

		private int _openedDay;

		[SerializeField]
		private float _rotationSpeedMultiplier = 1f;

		// Prefabs...
		[SerializeField]
		private GameObject _multipliersParent;
		[SerializeField]
		private List<UIButton> _multiplyButtons;
		[SerializeField]
		private List<GameObject> _multiplyButtonDims;
		[SerializeField]
		private List<Animation> _multiplyButtonAnimations;
		[SerializeField]
		private GameObject _successPrefab;
		[SerializeField]
		private GameObject _failPrefab;
		/// <summary>
		/// Set for exactly one frame when the highlight crosses the midpoint of a block in the
		/// success half or the fail half.
		/// </summary>
		private bool _shownSuccess;
		private bool _shownFail;
		private bool _multiplierAnimationIsPlaying;
		private int _highlightedBlockInd;
		[SerializeField]
		private List<UISprite> _blocks;
		/// <summary>
		/// Time spent on the currently highlighted block. It resets to zero each time the highlight
		/// moves on.
		/// </summary>
		private float _blockHighlightTime;
		private float _soundRemainingDuration;

		[SerializeField]
		private GameObject _multiplySuccessX2Effect;
		[SerializeField]
		private GameObject _multiplySuccessX5Effect;
		[SerializeField]
		private GameObject _multiplyFailEffect;
		#endregion

		#region Properties
		/// <summary>
		/// Configured base speed scaled by the inspector multiplier, in units per second of reel
		/// rotation.
		/// </summary>
		private float rotationSpeed
		{
			get
			{
				return ConfigGeneralVisualization.Instance.DailyBonusRotationSpeed * _rotationSpeedMultiplier;
			}
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Warns the player that the prize was not collected, then closes the popup.
		/// </summary>
		public void OnClosePressed()
		{
			PopUpController.Instance.showAlertWithMessageKey("NOT_COLLECTED_DAILY_PRIZE_ALERT");
			Hide();
		}
		
		public void OnRollPressed()
		{
			Rotate();
		}
		
		public void OnRollAgainPressed()
		{
			RequestReroll();
		}
		
		/// <summary>
		/// The waiting overlay's Hide is passed as the response callback, so the overlay stays
		/// until the server answers.
		/// </summary>
		public void OnCollectPressed()
		{
			_collectWaiting.ShowWaiting();
			Collect(_collectWaiting.Hide);
		}
		
		public void OnActivateNextSlotPressed()
		{
			// Only offers the day right after the current one. The clamp keeps the requested day
			// in the valid price range of 1 to MaxOpenedDay.
			if (_openedDay < MaxOpenedDay)
			{
				RequestActivateDay(Mathf.Clamp(_openedDay + 1, 1, MaxOpenedDay));
			}
		}
		#endregion
		
		#region Singleton
		public static DailyPrizeView Instance
		{
			get;
			private set;
		}
		#endregion
		
		#region Overriden methods

		private void Awake()
		{
			for(int x = 0; x < _slotParentGrids.Count; x++)
			{
				// Disable grids to prevent cells from going to their places first. Instead, we init them ourselves
				_slotParentGrids[x].enabled = false;
			}
		}
		
		private void OnDestroy()
		{
			
		}
		
		/// <summary>
		/// Publishes this view as Instance before anything else needs prefabs, then allocates the
		/// reels and subscribes to controller events.
		/// </summary>
		public override void OnEnable()
		{
			base.OnEnable();
			Instance = this;
			transform.localScale = Vector3.one;
			InitSlotMachienes();
			
			SubscribeToEvents();
		}

		/// <summary>
		/// Clears Instance and unsubscribes from controller events, so callbacks that arrive after
		/// the popup closes do not reach a hidden view.
		/// </summary>
		public override void OnDisable()
		{
			base.OnDisable();
			Instance = null;
			
			UnsubscribeFromEvents();
			
			if (DailyPrizeController.Instance != null)
			{
				DailyPrizeController.Instance.UnsubscribeHandlers();
			}
		}
		
		private void Init()
		{
			InitInterfaceState();
		}
		
		private void InitInterfaceState()
		{
			// A TotalMultiplier above 1 means a multiplication already happened, so the initial
			// roll is treated as done.
			DailyPrizeController.Instance.InitialRollPerformed = (DailyPrizeController.Instance.TotalMultiplier > 1);

			// Delayed briefly. The guard skips the button setup if this view was disabled or
			// replaced during the delay.
			MonoBehaviourInstance.ExecuteAfterDelay(0.02f, () => 
			{
				if (Instance != this)
					return;
				
				InitMultiplyButtons(false);
			});
		}

		public static bool Opened
		{
			get;
			private set;
		}
		private void SubscribeToEvents()
		{
			DailyPrizeController.OnRerollPrizesReceived += OnRerollSuccess;
			DailyPrizeController.OnNotEnoughResourcesForRoll += OnRerollFail;
			
			DailyPrizeController.OnNextDayActivated += OnActivateDaySuccess;
			DailyPrizeController.OnNotEnoughResourcesForActivateNextDay += OnActivateDayFail;
			
			DailyPrizeController.OnBonusCollected += OnCollectSuccess;

			Opened = true;
		}
		
		private void UnsubscribeFromEvents()
		{
			DailyPrizeController.OnRerollPrizesReceived -= OnRerollSuccess;
			DailyPrizeController.OnNotEnoughResourcesForRoll -= OnRerollFail;
			
			DailyPrizeController.OnNextDayActivated -= OnActivateDaySuccess;
			DailyPrizeController.OnNotEnoughResourcesForActivateNextDay -= OnActivateDayFail;
			
			DailyPrizeController.OnBonusCollected -= OnCollectSuccess;

			Opened = false;
		}
		#endregion

		#region Methods...

		/// <summary>
		/// Entry point for opening the popup. When the initial roll was already performed, the
		/// reels are shown stopped on their prizes instead of waiting for a spin.
		/// </summary>
		public void Show(List<Prize> prizes, int day)
		{
			Init();
			
			SetOpenedDay(prizes, day, DailyPrizeController.Instance.InitialRollPerformed);
		}

		public void OnCollectSuccess()
		{
			SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyCollect);
			
			Hide();
		}

		private void Hide()
		{
			PopUpController.Instance.closePopup();
		}
		
		/// <summary>
		/// _currentDayLabelKey is a format string with a day placeholder, filled in before
		/// localization. Each day label gets its own 1-based number. Only the first four activate
		/// labels are set, and only when at least four exist.
		/// </summary>
		private void InitLabelsText(int openedDays)
		{
			currentDayLabel.text = AstroLordsLocalization.getValue(string.Format(_currentDayLabelKey, openedDays));
			if (currentDayLabel2 != null)
			{
				currentDayLabel2.text = AstroLordsLocalization.getValue(string.Format(_currentDayLabelKey, openedDays));
			}

			for (int i = 0; i < MaxOpenedDay; i++)
			{
				dayStateLabel[i].text = AstroLordsLocalization.getValue(string.Format(_currentDayLabelKey, i + 1));
			}

			if (dayActivateLabel.Count >= 4)
			{
				dayActivateLabel[0].text = AstroLordsLocalization.getValue(_ActivateKey);
				dayActivateLabel[1].text = AstroLordsLocalization.getValue(_ActivateKey);
				dayActivateLabel[2].text = AstroLordsLocalization.getValue(_ActivateKey);
				dayActivateLabel[3].text = AstroLordsLocalization.getValue(_ActivateKey);
			}			
		}
		
		#region SlotMachienes
		
		/// <summary>
		/// The reels are only allocated here; ShowSlotMachienes fills them later. The prefab
		/// templates' parent is hidden so that only instantiated copies are visible. Multiplier
		/// price labels are filled by index from the reward config.
		/// </summary>
		private void InitSlotMachienes()
		{
			_slotMachienes = new SlotMachiene[SlotMachienesCount];
			prizePrefabsParent.SetActive(false);

			for (int x = 0; x < multiplierPrices.Count; x++)
			{
				multiplierPrices[x].text = DailyRewardConfig.Instance.GetMultiplierPrice(x).Deuterium.ToString();
			}
		}
		
		/// <summary>
		/// Builds a fresh reel for each winning prize. realPrizeInd is found by reference, because
		/// Prize does not override Equals, so the exact winning instance is located even if a
		/// filler looks the same.
		/// </summary>
		private void ShowSlotMachienes(List<Prize> prizes, int openedDay, bool showPrizesImmediately)
		{
			_prizesToWinAfterRotate = prizes;


			for (int x = 0; x < _prizesToWinAfterRotate.Count; x++)
			{
				List<Prize> prizesForSlot = GetPrizesForSlot(openedDay, x, prizes[x]);
				int realPrizeInd = prizesForSlot.IndexOf(prizes[x]); 
				
				_slotMachienes[x] = new SlotMachiene(prizesForSlot, realPrizeInd, _slotParentGrids[x], showPrizesImmediately);
			}
		}
		
		/// <summary>
		/// Fills a reel with random prizes from the gift configs for this day and slot, then
		/// inserts the winner. It returns null when the config has no gift list for that day and
		/// slot.
		/// </summary>
		private List<Prize> GetPrizesForSlot(int openedDay, int slotInd, Prize prizeToWin)
		{
			List<Prize> prizes = new List<Prize>();
			
			ReadOnlyCollection<GiftGenerationConfig> prizeConfigs = DailyRewardConfig.Instance.GetPossibleGifts(openedDay, slotInd);
			
			if(prizeConfigs == null)
				return null;
	
			for (int x = 0; x < ItemsInSlotCount - 1; x++)
			{
				if (prizeConfigs.Count == 0)
				{
					Debug.Log("prizeConfigs.Count=0");
				}

				int i = UnityEngine.Random.Range(0, prizeConfigs.Count);
				
				GiftGenerationConfig generationConfig = prizeConfigs[i];
				
				EnumeratedGiftGenerationConfig enumeratedConfig = generationConfig as EnumeratedGiftGenerationConfig;
				IdentifiableGiftGenerationConfig identifiableConfig = generationConfig as IdentifiableGiftGenerationConfig;
				
				Prize prizeToAdd = null;
				
				// These four entity types are built as card prizes and use the card prefab in
				// GetPrizePrefabForEntity. All other types are built as counted prizes.
				if (generationConfig.GivenEntity == EntityType.Artifact ||
				    generationConfig.GivenEntity == EntityType.Officer ||
				    generationConfig.GivenEntity == EntityType.Improve ||
				   	generationConfig.GivenEntity == EntityType.Contract)
				{
					prizeToAdd = GetIdentifiablePrizeForUnwinnableDailyBonus(identifiableConfig);

				}
				else
				{
					prizeToAdd = GetEnumeratedPrize(generationConfig.GivenEntity, enumeratedConfig.Minimum, enumeratedConfig.Maximum);
				}
				
				if (prizeToAdd != null)
				{
					prizes.Add(prizeToAdd);

				}
				else
				{
					Debug.Log("Prize creation failed");
				}
			}
			
			// The integer Range excludes its maximum, so with 9 fillers the winner lands at index
			// 0 to 7 and never at the end of the list.
			prizes.Insert(UnityEngine.Random.Range(0, prizes.Count - 1), prizeToWin);
			
			return prizes;
		}
		
		private EnumeratedPrize GetEnumeratedPrize(EntityType entity, int minAmount, int maxAmount)
		{
			// Unity's integer Random.Range excludes the maximum, so the amount falls between
			// minAmount and maxAmount - 1.
			return new EnumeratedPrize(entity, UnityEngine.Random.Range(minAmount, maxAmount));
		}
		
		/// <summary>
		/// Builds a display-only card from a random configured name, with a duration of 0 and an id
		/// of -1, through the same CommandData path used for real cards.
		/// </summary>
		private IdentifiablePrize GetIdentifiablePrizeForUnwinnableDailyBonus(IdentifiableGiftGenerationConfig generationConfig)
		{	
			var duration = 0;
			
			var name = generationConfig.Names[UnityEngine.Random.Range(0, generationConfig.Names.Count)];
			
			var cmd = new Astrolords.Datatypes.CommandData();
			cmd.SetString("name", name);
			cmd.SetInt("duration", duration);
			cmd.SetLong("id", -1);			
			
			var item = CardModel.CreateCard(generationConfig.GivenEntity, cmd, false);
			
			return new IdentifiablePrize(item);
		}
		
		private static GameObject GetPrizePrefabForEntity(EntityType entity)
		{
			if (entity == EntityType.Officer ||
			    entity == EntityType.Improve ||
				entity == EntityType.Artifact ||
				entity == EntityType.Contract)
			{
				return Instance.prizeOfficersPrefab;
			}
			
			return Instance.prizeCountablePrefab;
		}
		
		/// <summary>
		/// Reel x is given x + 1 loops at the same speed, so the reels stop one after another from
		/// left to right. The buttons stay hidden until UpdateSlotMachienes sees that every reel
		/// has stopped.
		/// </summary>
		public void Rotate()
		{
			SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyRotateRun);
			
			for(int x = 0; x < _prizesToWinAfterRotate.Count; x++)
			{
				_slotMachienes[x].Rotate(rotationSpeed, x + 1);
			}
			
			_isRotating = true;
			
			SetRollingButtonsState();
		}
		
		/// <summary>
		/// Skipped until reels exist. The button switch happens once, on the first frame where a
		/// started spin has no reel still rotating.
		/// </summary>
		private void UpdateSlotMachienes()
		{
			if (_slotMachienes == null || _slotMachienes[0] == null)
				return;
			
			bool rotationIsEnded = true;
			for(int x = 0; x < _prizesToWinAfterRotate.Count; x++)
			{
				_slotMachienes[x].Update();
				
				if(_slotMachienes[x].IsRotating)
					rotationIsEnded = false;
			}
			
			if (_isRotating && rotationIsEnded)
			{
				_isRotating = false;
				
				SetRollingEndedButtonStates();
			}
		}
		
		#endregion
		
		private void Collect(NetworkCommands.SendToServerResponseDelegate onResponse)
		{
			DailyPrizeController.Instance.SendDailyBonusCollectRequest(onResponse);
		}
		
		/// <summary>
		/// Order matters: the day state and labels come first, then the buttons, which read
		/// InitialRollPerformed, and finally the reels are rebuilt.
		/// </summary>
		public void SetOpenedDay(List<Prize> prizes, int openedDay, bool showPrizesImmediately)
		{
			Debug.Log("Setted opened day");
			
			_openedDay = openedDay;
			
			SetOpenedDaysInDayState(openedDay);

			InitLabelsText(openedDay);

			SetStartRouletteButtonsState();
			
			ShowSlotMachienes(prizes, openedDay, showPrizesImmediately);
		}
		
		/// <summary>
		/// Before the first roll only Roll is visible. After it, Reroll, Collect and the multiplier
		/// panel are shown instead.
		/// </summary>
		private void SetStartRouletteButtonsState()
		{

			
			Debug.Log("Setted start roll! Should REroll: " + DailyPrizeController.Instance.InitialRollPerformed);
			rollButton.SetActive(!DailyPrizeController.Instance.InitialRollPerformed);
			rerollButton.SetActive(DailyPrizeController.Instance.InitialRollPerformed);
			collectButton.SetActive(DailyPrizeController.Instance.InitialRollPerformed);
			
			if (DailyPrizeController.Instance.InitialRollPerformed)
			{
				ShowMultipliers();
			}
			else
			{
				_multipliersParent.SetActive(false);
			}
		}
		
		private void SetRollingButtonsState()
		{
			Debug.Log("Setted ROLLING! Should REroll: " + DailyPrizeController.Instance.InitialRollPerformed);
			
			rollButton.SetActive(false);
			rerollButton.SetActive(false);
			collectButton.SetActive(false);
			_multipliersParent.SetActive(false);
		}
		
		/// <summary>
		/// Marks the initial roll as done, so from now on the popup offers Reroll rather than Roll.
		/// </summary>
		private void SetRollingEndedButtonStates()
		{
			Debug.Log("Setted rolling ENDED! Should REroll: " + DailyPrizeController.Instance.InitialRollPerformed);
			
			DailyPrizeController.Instance.InitialRollPerformed = true;
			rollButton.SetActive(!DailyPrizeController.Instance.InitialRollPerformed);
			rerollButton.SetActive(DailyPrizeController.Instance.InitialRollPerformed);
			collectButton.SetActive(true);
			
			ShowMultipliers();
		}
		
		/// <summary>
		/// For each day cell, with openedDays = 2 as an example: days 1 and 2 are lit; day 3 is
		/// blacked out and gets the only enabled activate button, at index x - 1 = 1; days 4 and 5
		/// are also blacked out and show the empty-cell sprite. On mobile UI every cell shines.
		/// </summary>
		private void SetOpenedDaysInDayState(int openedDays)
		{
			for (int x = 0; x < MaxOpenedDay; x++)
			{
				dayStateBlackout[x].gameObject.SetActive(x >= openedDays);
				dayStateEmptyCellSprite[x].gameObject.SetActive(x > openedDays);
				dayStateShineness[x].gameObject.SetActive(AppGlobalVariables.MobileUI || x < openedDays);
				
				if (x > 0)
				{
					dayActivateButton[x - 1].SetActive(x == openedDays);
					dayStateActivateButtons[x - 1].enabled = (x == openedDays);
				}
			}
		}
		
		/// <summary>
		/// The reroll price depends on the current day, using a 1-based day into a 0-based table.
		/// </summary>
		private void RequestReroll()
		{
			ShowDeiteriumSpendingConfirmationWindow(DailyRewardConfig.Instance.RotationPrice[_openedDay - 1], 
			                                        AstroLordsLocalization.getValue(_rerollConfirmaionKey), OnRerollSpendAnswer);
		}
		
		/// <summary>
		/// Buttons are hidden while the request is pending. OnRerollFail restores them.
		/// </summary>
		private void OnRerollSpendAnswer(bool confirmed)
		{
			if (!confirmed)
				return;
			
			SetRollingButtonsState();
			
			DailyPrizeController.Instance.SendDailyBonusRerollRequest();
		}
		
		/// <summary>
		/// Deuterium is deducted locally, then the reels are rebuilt for the new prizes without
		/// showing them, and a spin is started at once.
		/// </summary>
		private void OnRerollSuccess(List<Prize> prizes)
		{
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, DailyRewardConfig.Instance.RotationPrice[_openedDay - 1]);
			
			SetOpenedDay(prizes, _openedDay, false);
			Rotate();
		} 
		
		private void OnRerollFail()
		{
			Debug.Log("Rerolling slot machiene failed");
			
			SetStartRouletteButtonsState();
		}
		
		private void RequestActivateDay(int dayToActivate)
		{
			ShowDeiteriumSpendingConfirmationWindow(DailyRewardConfig.Instance.DayOpenPrice[dayToActivate - 1], 
			                                        AstroLordsLocalization.getValue(_activateConfirmationKey), OnActivateDaySpendAnswer);
		}
		
		private void OnActivateDaySpendAnswer(bool confirmed)
		{
			if (!confirmed)
				return;
			
			DailyPrizeController.Instance.SendDailyBonusActivateNextDayRequest();
		}
		
		/// <summary>
		/// Deducts the day price locally and resets the roll state so Roll appears again, then
		/// rebuilds the reels for the new prizes without spinning them.
		/// </summary>
		private void OnActivateDaySuccess(List<Prize> prizes)
		{
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, DailyRewardConfig.Instance.DayOpenPrice[_openedDay - 1]);
			
			DailyPrizeController.Instance.InitialRollPerformed = false;
			
			SetOpenedDay(prizes, _openedDay, false);
		}
		
		private void OnActivateDayFail()
		{
			Debug.Log("Activating day in daily prizes failed");
		}
		
		private void ShowDeiteriumSpendingConfirmationWindow(int amount, string message, System.Action<bool> onConfirmationResponse)
		{
			SpendingConfirmationPopup.Show(onConfirmationResponse, message,
			                               new EntityContainer(new Dictionary<EntityType, int> 
			                                                   { { EntityType.Deuterium, amount} }));
		}
		#endregion

		#region Multiplying...

		/// <summary>
		/// Drives both the reels and the multiplier highlight every frame while the popup is
		/// enabled.
		/// </summary>
		private void Update()
		{
			UpdateSlotMachienes();
			UpdateMultiplierAdvertisingAnimation();
		}

		/// <summary>
		/// Config switch between the two multiplier flows. When true, a confirmation popup and a
		/// minimum animation time are used. When false, the request is sent directly and the idle
		/// highlight runs all the time.
		/// </summary>
		private bool Sceme1Or2{get{return ConfigGeneralVisualization.Instance.DailyBonusMultipliersSceme1Or2;}}

		/// <summary>
		/// When not multiplying, a button counts as dim if it is the current multiplier, or if
		/// nothing has been multiplied yet. For example, MultiplierCount 1 with CurrMultiplierInd 0
		/// dims button 0 only. The _multiplyButtonDims object is active exactly when dim is false,
		/// and the animation plays when dim is true. Day activation is only enabled while no
		/// multiplication is pending and none has happened.
		/// </summary>
		private void InitMultiplyButtons(bool isMultiplying)
		{
			for (int i = 0; i < _multiplyButtons.Count; i++)
			{
				bool dim = !isMultiplying &&
					(DailyPrizeController.Instance.CurrMultiplierInd == i ||
					 !(DailyPrizeController.Instance.MultiplierCount > 0));
				
				_multiplyButtonDims[i].SetActive(!dim);
				
				if (dim)
				{
					_multiplyButtonAnimations[i].Play();
				}
				else
				{
					_multiplyButtonAnimations[i].Stop();
				}
			}

			bool rerollButtonIsDim = !isMultiplying && !(DailyPrizeController.Instance.MultiplierCount > 0);
			rerollButtonDim.SetActive(!rerollButtonIsDim);
			foreach (var activateButton in dayStateActivateButtons)
			{
				activateButton.GetComponent<UIButton>().isEnabled = rerollButtonIsDim;
			}
		}
		
		public void OnMultiplier0Pressed()
		{
			OnMultiplierPressed(0);
		}
		
		public void OnMultiplier1Pressed()
		{
			OnMultiplierPressed(1);
		}
		
		/// <summary>
		/// Refuses once the configured maximum for this multiplier is reached. The confirmation
		/// text depends on whether a multiplication has already happened.
		/// </summary>
		private void OnMultiplierPressed(int ind)
		{
			if (ConfigGeneralVisualization.Instance.GetMaxDailyBonusMultiplyings(ind) <= DailyPrizeController.Instance.MultiplierCount)
			{
				PopUpController.Instance.showAlertWithMessageKey("DAILY_BONUS_MAX_MULTIPLY_REACHED");
				return;
			}
			
			SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyButtonPressing);
			
			if (Sceme1Or2)
			{
				SpendingConfirmationPopup.Show((bool confirmed) => OnMultiplyConfirmed(confirmed, ind),
				                               (DailyPrizeController.Instance.MultiplierCount <= 0)?
				                               (AstroLordsLocalization.getValue("MULTIPLY_CONFIRMATION_QUESTION")):
				                               (AstroLordsLocalization.getValue("MULTIPLY_CONFIRMATION_QUESTION_2")),
				                               DailyRewardConfig.Instance.GetMultiplierPrice(ind));
			}
			else
			{
				InitMultiplyButtons(true);
				DailyPrizeController.Instance.MultiplyPrize(ind, OnMultiplyResponse);
			}
		}
		
		private void OnMultiplyConfirmed(bool confirmed, int ind)
		{
			if (!confirmed)
				return;
			
			InitMultiplyButtons(true);
			
			DailyPrizeController.Instance.MultiplyPrize(ind, OnMultiplyResponse);
		}
		
		/// <summary>
		/// On failure the buttons are restored. On success, the highlight animation decides when
		/// the outcome is revealed. multiplied is the server's result, and the minimum duration
		/// applies only in the confirmation flow.
		/// </summary>
		private void OnMultiplyResponse(bool multiplied, bool success)
		{
			if (!success)
			{
				InitMultiplyButtons(false);
				
				return;
			}
			
			if (Sceme1Or2)
			{
				StartCoroutine(PlayingMultiplierAdvertisingAnimation(multiplied, ConfigGeneralVisualization.Instance.DailyBonusMultipliersSceme1AnimationDuration));
			}
			else
			{
				StartCoroutine(PlayingMultiplierAdvertisingAnimation(multiplied, 0));
			}
		}
		
		private void ShowMultipliers()
		{
			_multipliersParent.gameObject.SetActive(true);
			InitMultiplyButtons(false);

			if (!Sceme1Or2)
			{
				StartMultiplierAdvertisingAnimation();
			}
		}
		#endregion

		#region Prize multiplier animation...
		/// <summary>
		/// Waits for the minimum time, then waits frame by frame until the highlight passes the
		/// midpoint of a block from the half that matches the result. The end-of-frame wait sees
		/// the flags that Update set earlier in the same frame.
		/// </summary>
		private IEnumerator PlayingMultiplierAdvertisingAnimation(bool success, float minDuration)
		{
			StartMultiplierAdvertisingAnimation();
			
			yield return new WaitForSeconds(minDuration);
			
			while(!(_shownSuccess && success || _shownFail && !success))
			{
				yield return new WaitForEndOfFrame();
			}
			
			StopMultiplierAdvertisingAnimation();
			
			ShowMultipliedPrizes(success);
		}
		
		/// <summary>
		/// The config list is indexed by how many multiplications have happened, clamped to its
		/// last entry. For example, with three durations and MultiplierCount 5, entry 2 is used.
		/// </summary>
		private float BlockHighlightDuration
		{
			get
			{
				List<float> blockHighlightDurations = ConfigGeneralVisualization.Instance.DailyBonusMultipliersHighlightDurations;
				return blockHighlightDurations[Mathf.Clamp(DailyPrizeController.Instance.MultiplierCount, 0, blockHighlightDurations.Count - 1)];
			}
		}
		
		/// <summary>
		/// Does nothing if the animation is already running, so repeated calls do not reset it. It
		/// starts on a random block other than the last one and clears every block's alpha.
		/// </summary>
		private void StartMultiplierAdvertisingAnimation()
		{
			if (_multiplierAnimationIsPlaying)
				return;
			
			_multiplierAnimationIsPlaying = true;
			
			_highlightedBlockInd = UnityEngine.Random.Range(0, _blocks.Count - 1);
			_blockHighlightTime = 0;
			_shownSuccess = false;
			_shownFail = false;
			
			// Disable highlighting
			foreach (UISprite block in _blocks)
			{
				block.color = new Color(block.color.r, block.color.g, block.color.b, 0f);
			}
		}
		
		private const float SoundDuration = 1.4f;
		
		/// <summary>
		/// Leaves the block where the highlight stopped fully opaque, to show the result.
		/// </summary>
		private void StopMultiplierAdvertisingAnimation()
		{
			_multiplierAnimationIsPlaying = false;
			
			UISprite block = _blocks[_highlightedBlockInd];
			block.color = new Color(block.color.r, block.color.g, block.color.b, 1f);
		}
		
		/// <summary>
		/// The loop sound repeats every SoundDuration seconds while the multiplier panel is active.
		/// The alpha follows a triangle: with D = 0.4 and t = 0.1, 1 - |0.5 - 1| = 0.5, peaking at
		/// 1 when t = D/2. Crossing D/2 flags a fail for blocks in the lower half (with 6 blocks,
		/// indices 0 to 2) and a success otherwise. After D seconds, the highlight moves to the
		/// next block and wraps around.
		/// </summary>
		private void UpdateMultiplierAdvertisingAnimation()
		{
			if (!_multiplierAnimationIsPlaying)
			{
				_soundRemainingDuration = 0;
				
				return;
			}
			
			_soundRemainingDuration -= Time.deltaTime;
			
			if (_soundRemainingDuration < 0 && _multipliersParent.activeSelf)
			{
				_soundRemainingDuration = SoundDuration;
				
				SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyRun);
			}
			
			float previousHighlightTime = _blockHighlightTime;
			
			_blockHighlightTime += Time.deltaTime;
			
			_shownSuccess = false;
			_shownFail = false;
			
			UISprite block = _blocks[_highlightedBlockInd];
			block.color = new Color(block.color.r, block.color.g, block.color.b, 
			                        1f - Mathf.Abs(_blockHighlightTime / BlockHighlightDuration * 2f - 1f));
			
			if (previousHighlightTime < BlockHighlightDuration * 0.5f && BlockHighlightDuration * 0.5f <= _blockHighlightTime)
			{
				if (_highlightedBlockInd < _blocks.Count / 2)
					_shownFail = true;
				else
					_shownSuccess = true;
			}
			
			if (_blockHighlightTime > BlockHighlightDuration)
			{
				_blockHighlightTime = 0;
				
				_highlightedBlockInd = (_highlightedBlockInd + 1) % _blocks.Count;
			}
		}

		private void ShowMultipliedPrizes(bool multiplied)
		{
			StartCoroutine(ShowningMultipliedPrizes(multiplied));
		}

		/// <summary>
		/// Plays the result sound and a bar effect, spawned as a sibling of its prefab. After that
		/// it picks the per-prize effect: x2 for multiplier index 0, x5 for any other index, or the
		/// fail effect. Each reel with a counted prize then reveals its new amount in turn, with a
		/// configured delay between reels. Finally the buttons are restored, and the idle highlight
		/// restarts when the confirmation flow is off.
		/// </summary>
		private IEnumerator ShowningMultipliedPrizes(bool multiplied)
		{
			yield return new WaitForSeconds(0.2f);

			if (multiplied)
			{
				SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplySuccess);
			}
			else
			{
				SoundController.Instance.PlayGameSound(SoundModel.SoundTypes.DailyMultiplyFail);

			}
			
			GameObject effectOnBarsPrefab = multiplied ? _successPrefab: _failPrefab;
			GameObject effectOnBars = NGUITools.AddChild(effectOnBarsPrefab.transform.parent.gameObject, effectOnBarsPrefab, true);
			effectOnBars.SetActive(true);

			yield return new WaitForSeconds(0.8f);

			GameObject effectPrefab = multiplied ?
			                                (DailyPrizeController.Instance.CurrMultiplierInd == 0 ? _multiplySuccessX2Effect: _multiplySuccessX5Effect) :
			                                _multiplyFailEffect;
			
			for(int x = 0; x < _prizesToWinAfterRotate.Count; x++)
			{
				EnumeratedPrize prize = _prizesToWinAfterRotate[x] as EnumeratedPrize;
				if (prize != null)
				{
					_slotMachienes[x].ShowPrizeMultiplyResult(multiplied, effectPrefab);
					
					yield return new WaitForSeconds(ConfigGeneralVisualization.Instance.DailyBonusRewardEffectDuration);
				}
			}
			
			InitMultiplyButtons(false);
			
			if (!Sceme1Or2)
			{
				StartMultiplierAdvertisingAnimation();
			}
		}
		#endregion
	}
}
