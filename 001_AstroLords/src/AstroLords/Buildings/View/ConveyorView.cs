/*
 * Drives the panel for one production conveyor. It registers as an observer on a read-only
 * conveyor model, and each notification or Init call redraws the labels, price, warnings and
 * buttons. The pending order count lives in _orderedCount. The plus/minus buttons, the held-press
 * control, the text input and the slider all edit it, and each path ends in UpdateCount to refresh
 * price and limits. Order, pause/resume and instant-complete clicks send server commands through
 * controller classes and show a waiting overlay, which the response callback hides. Init must bind
 * a conveyor before the click handlers run, because they use _conveyor without checking for null.
 */
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
	/// <summary>
	/// Implements IObserver so the bound conveyor model can call UpdateData when it changes. The
	/// subscription is swapped in InitConveyor and dropped in OnDisable.
	/// </summary>
	public class ConveyorView : MonoBehaviour, IObserver
	{
		/// <summary>
		/// The model this view is bound to, and the one it is subscribed to. It is replaced only
		/// through InitConveyor.
		/// </summary>
		private IReadonlyConveyorModel _conveyor;

		/// <summary>
		/// Set once the player supplies a count by any input path. While it is false, the desktop
		/// input shows a prompt with a pulsing tween, and UpdatePrice prices a single unit. Only
		/// Init with initial true clears it.
		/// </summary>
		private bool _valueEntered;

		[SerializeField]
		private UILabel _consumedWorkers;

		[SerializeField]
		private UILabel _consumedEnergy;

		[SerializeField]
		private GameObject _notEnoughWorkersParent;

		[SerializeField]
		private GameObject _notEnoughEnergyParent;

		[SerializeField]
		private GameObject _maxOrderParent;

		[SerializeField]
		private UILabel _maxOrder;

		[SerializeField]
		private UILabel _maxOrderCount;

		[SerializeField]
		private UIInput _orderInput;

		/// <summary>
		/// Fetched in UpdateConstantFields only when the mobile UI is off. On mobile it stays null,
		/// so SetTweenEnabled does nothing.
		/// </summary>
		private TweenAlpha _inputAlphaTween;

		[SerializeField]
		private GameObject _orderButton;

		[SerializeField]
		private GameObject _maxOrderButton;

		[SerializeField]
		private GameObject _pauseResumeButton;

		[SerializeField]
		private GameObject _instantButton;

		[SerializeField]
		private UILabel _pauseResumeButtonLabel;

		[SerializeField]
		private GameObject _plusButton;

		[SerializeField]
		private GameObject _minusButton;

		[SerializeField]
		private PlusMinusBehaviourWithAcceleration _plusMinus;

		[SerializeField]
		private UISlider _orderSlider;

		[SerializeField]
		private UILabel _opensAtLabel;

		[SerializeField]
		private List<GameObject> _enableInAssigned;

		[SerializeField]
		private List<GameObject> _enableInNotAssigned;

		/// <summary>
		/// The count the player is about to order. InputChanged clamps it to 0..maxOrderSize, but
		/// typed and slider values are stored as they are until OrderButtonClick caps them.
		/// </summary>
		private int _orderedCount;

		/// <summary>
		/// Raised while UpdateSlider writes the slider. If that write fires OnSliderChanged, the
		/// handler returns early instead of feeding the value back into _orderedCount.
		/// </summary>
		private bool _programmaticalChangesEnabled;

		[SerializeField]
		private DurationRequirementView _requiredDuration;

		[SerializeField]
		private List<ResourceRequirementView> _requiredResources;

		[SerializeField]
		private GameObject _notEnoughResources;

		[SerializeField]
		private UILabel _energyPriceLabel;

		[SerializeField]
		private UILabel _workersPriceLabel;

		[SerializeField]
		private UISprite _productionDurationBuffedIcon;

		[SerializeField]
		private GameObject _higherThanLimit;

		/// <summary>
		/// Cached result of GetMaxOrder. It is recomputed only in UpdateCount (when that method
		/// gets past its early returns) and in OrderMaxButtonClick, and it starts at 0.
		/// </summary>
		private int maxOrderSize;

		[SerializeField]
		private WaitingArrowWithBlackout _pauseWaiting;

		[SerializeField]
		private WaitingArrowWithBlackout _instantWaiting;

		private long _sentInstantCompleteBuildingId;

		[SerializeField]
		private WaitingArrowWithBlackout _orderCountWaiting;

		[SerializeField]
		private WaitingArrowWithBlackout _orderMaxWaiting;

		[SerializeField]
		private UISlider _upgradeProgress;

		[SerializeField]
		private UILabel _upgradeProgressLabel;

		[SerializeField]
		private UILabel _upgradeProcessCountdown;

		[SerializeField]
		private EntityTypeView _productView;

		[SerializeField]
		private ProductInfoView _productView2;

		/// <summary>
		/// Hooks the accelerating plus/minus control so held presses add or subtract counts through
		/// InputChanged.
		/// </summary>
		private void Awake()
		{
			if (this._plusMinus != null)
			{
				this._plusMinus.Subscribe(new Action<int>(this.OnIcreaseOrderCount), new Action<int>(this.OnDecreaseOrderCount), null);
			}
		}

		/// <summary>
		/// With initial true, _valueEntered is cleared here and _orderedCount is zeroed later in
		/// UpdateConstantFields, which starts a fresh order. With false, the player's pending entry
		/// survives the refresh.
		/// </summary>
		public void Init(IReadonlyConveyorModel conveyor, bool initial)
		{
			if (initial)
			{
				this._valueEntered = false;
			}
			this.InitConveyor(conveyor);
			this.UpdateView(null, initial);
		}

		/// <summary>
		/// Moves the observer registration from the old model to the new one so only one model
		/// notifies this view. It also hides any waiting overlays left from the previous binding.
		/// </summary>
		private void InitConveyor(IReadonlyConveyorModel conveyor)
		{
			if (this._conveyor != null)
			{
				this._conveyor.RemoveObserver(this);
			}
			this._conveyor = conveyor;
			this.DisableWaiting();
			if (this._conveyor != null)
			{
				this._conveyor.AddObserver(this);
			}
		}

		/// <summary>
		/// Re-subscription happens only in InitConveyor, so a re-enabled view receives no
		/// notifications until Init or a rebinding notification runs.
		/// </summary>
		private void OnDisable()
		{
			if (this._conveyor != null)
			{
				this._conveyor.RemoveObserver(this);
			}
		}

		public void UpdateData(IObservable data)
		{
			this.UpdateView(data, false);
		}

		/// <summary>
		/// A notification that carries a conveyor model rebinds the view to it first. With nothing
		/// bound, nothing is drawn.
		/// </summary>
		private void UpdateView(IObservable data, bool initial)
		{
			if (data as IReadonlyConveyorModel != null)
			{
				this.InitConveyor(data as IReadonlyConveyorModel);
			}
			if (this._conveyor == null)
			{
				return;
			}
			if (this._productView != null)
			{
				this._productView.Init(this._conveyor.ResultType);
			}
			if (this._productView2 != null)
			{
				this._productView2.Init(this._conveyor.ResultType, BaseView2.ShownBase.EntitiesCountOnBase(this._conveyor.ResultType));
			}
			// Must run before UpdateCount and UpdateButtons: with initial true it zeroes
			// _orderedCount, which both of those read.
			this.UpdateConstantFields(initial);
			this.UpdateProgress();
			this.UpdateCount();
			this.UpdateButtons();
		}

		/// <summary>
		/// Progress and countdown text change with time, so they are redrawn every frame and not
		/// only on model notifications.
		/// </summary>
		private void Update()
		{
			this.UpdateProgress();
		}

		private void UpdateConstantFields(bool initial)
		{
			if (this._orderInput != null && !AppGlobalVariables.MobileUI)
			{
				this._inputAlphaTween = this._orderInput.GetComponent<TweenAlpha>();
			}
			if (initial)
			{
				this._orderedCount = 0;
			}
			if (this._consumedWorkers != null)
			{
				this._consumedWorkers.text = this._conveyor.AutoPausableWorkersConsumption.ToString();
			}
			if (this._notEnoughWorkersParent != null)
			{
				// Shortage warnings appear only when the viewer has full control of the shown
				// base.
				this._notEnoughWorkersParent.SetActive(BaseView2.ShownBase.FullControl && !this._conveyor.EnoughWorkersWhenActive());
			}
			if (this._consumedEnergy != null)
			{
				this._consumedEnergy.text = this._conveyor.AutoPausableEnergyConsumption.ToString();
			}
			if (this._notEnoughEnergyParent != null)
			{
				this._notEnoughEnergyParent.SetActive(BaseView2.ShownBase.FullControl && !this._conveyor.EnoughEnergyWhenActive());
			}
			if (this._maxOrderCount != null)
			{
				this._maxOrderCount.text = this._conveyor.MaxOrderCount.ToString();
			}
			if (this._orderSlider != null)
			{
				// Makes the slider discrete, with MaxOrderCount steps.
				this._orderSlider.numberOfSteps = this._conveyor.MaxOrderCount;
			}
			if (this._upgradeProcessCountdown != null)
			{
				this._upgradeProcessCountdown.gameObject.SetActive(this._conveyor.IsAssigned);
			}
			if (this._maxOrderParent != null)
			{
				this._maxOrderParent.gameObject.SetActive(!this._conveyor.IsAssigned);
			}
			if (this._opensAtLabel != null)
			{
				this._opensAtLabel.text = AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_OPENS_AT") + AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_LEVEL") + this._conveyor.SlotConfig.OpensAtLevel;
			}
		}

		/// <summary>
		/// Two layouts. While the conveyor is assigned and not completed, only pause/resume and
		/// instant are offered, and they are hidden when queued or without full control; the input
		/// shows the running order. Otherwise order, max, plus, minus and the input are enabled
		/// only with full control.
		/// </summary>
		private void UpdateButtons()
		{
			bool hasFullControl = BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL;
			if (this._conveyor.IsAssigned && !this._conveyor.IsCompleted)
			{
				bool isInQueue = this._conveyor.IsInQueue;
				if (this._pauseResumeButton != null)
				{
					this._pauseResumeButton.SetActive(hasFullControl && !isInQueue);
				}
				if (this._instantButton != null)
				{
					this._instantButton.SetActive(hasFullControl && !isInQueue);
				}
				if (this._orderButton != null)
				{
					this._orderButton.SetActive(false);
				}
				if (this._maxOrderButton != null)
				{
					this._maxOrderButton.SetActive(false);
				}
				if (this._plusButton != null)
				{
					this._plusButton.SetActive(false);
				}
				if (this._minusButton != null)
				{
					this._minusButton.SetActive(false);
				}
				if (this._pauseResumeButtonLabel != null)
				{
					this._pauseResumeButtonLabel.text = ((!this._conveyor.IsPaused) ? AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_PAUSE") : AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_RESUME"));
				}
				if (this._orderInput != null)
				{
					this._orderInput.enabled = false;
					this._orderInput.text = this._conveyor.OrderedCount.ToString();
				}
				this.SetTweenEnabled(false);
			}
			else
			{
				if (this._instantButton != null)
				{
					this._instantButton.SetActive(false);
				}
				if (this._pauseResumeButton != null)
				{
					this._pauseResumeButton.SetActive(false);
				}
				if (this._orderButton != null)
				{
					this._orderButton.SetActive(true && hasFullControl);
				}
				if (this._maxOrderButton != null)
				{
					this._maxOrderButton.SetActive(true && hasFullControl);
				}
				if (this._plusButton != null)
				{
					this._plusButton.SetActive(true && hasFullControl);
				}
				if (this._minusButton != null)
				{
					this._minusButton.SetActive(true && hasFullControl);
				}
				if (this._orderInput != null)
				{
					this._orderInput.enabled = (true && hasFullControl);
				}
				if (!AppGlobalVariables.MobileUI)
				{
					if (hasFullControl)
					{
						// The prompt and pulsing tween appear only before any value is entered and
						// while the field is not focused. This way a model refresh does not wipe
						// what the player is typing.
						if (this._orderInput != null && !this._valueEntered && !this._orderInput.selected)
						{
							this._orderInput.defaultText = AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_ENTER_VALUE");
							this._orderInput.text = string.Empty;
							this.SetTweenEnabled(true);
						}
					}
					else
					{
						if (this._orderInput != null)
						{
							this._orderInput.text = string.Empty;
						}
						this.SetTweenEnabled(false);
					}
				}
				else
				{
					// The mobile layout shows the numeric count and moves the slider to match it.
					if (this._orderInput != null)
					{
						this._orderInput.text = this._orderedCount.ToString();
					}
					this.UpdateSlider();
				}
			}
			// These lists switch on IsAssigned alone, so a completed but still assigned conveyor
			// keeps its assigned-state objects visible.
			if (this._enableInAssigned != null)
			{
				foreach (GameObject current in this._enableInAssigned)
				{
					current.SetActive(this._conveyor.IsAssigned);
				}
			}
			if (this._enableInNotAssigned != null)
			{
				foreach (GameObject current in this._enableInNotAssigned)
				{
					current.SetActive(!this._conveyor.IsAssigned);
				}
			}
		}

		/// <summary>
		/// Every branch stops the tween and restores full alpha. Only the branch without full
		/// control clears the text; with full control the typed text is left as it is.
		/// </summary>
		private void UpdateInput()
		{
			bool hasFullControl = BaseView2.ShownBase.AccessLevel == ObtainedAccessLevel.FULL_CONTROLL;
			if (this._conveyor.IsAssigned && !this._conveyor.IsCompleted)
			{
				if (this._orderInput != null)
				{
					this._orderInput.text = this._conveyor.OrderedCount.ToString();
				}
				this.SetTweenEnabled(false);
			}
			else if (hasFullControl)
			{
				this.SetTweenEnabled(false);
			}
			else
			{
				if (this._orderInput != null)
				{
					this._orderInput.text = string.Empty;
				}
				this.SetTweenEnabled(false);
			}
		}

		/// <summary>
		/// Disabling also resets alpha to 1, so the input is not left half faded mid-tween.
		/// </summary>
		private void SetTweenEnabled(bool enabled)
		{
			if (this._inputAlphaTween != null)
			{
				this._inputAlphaTween.enabled = enabled;
				if (!this._inputAlphaTween.enabled)
				{
					this._inputAlphaTween.alpha = 1f;
				}
				else
				{
					this._inputAlphaTween.Play(true);
				}
			}
		}

		public void OnPlusClicked()
		{
			this.InputChanged(1);
		}

		/// <summary>
		/// The minus button never takes the count below 1. The held-press path through
		/// OnDecreaseOrderCount can still reach 0 through the clamp in InputChanged.
		/// </summary>
		public void OnMinusClicked()
		{
			if (this._orderedCount <= 1)
			{
				return;
			}
			this.InputChanged(-1);
		}

		/// <summary>
		/// Clamps against the cached maxOrderSize. For example, count 4 with delta 10 and
		/// maxOrderSize 7 gives 7. If UpdateCount has never computed the maximum (for example, for
		/// building products), maxOrderSize is still 0 and every change clamps to 0.
		/// </summary>
		private void InputChanged(int delta)
		{
			this._orderedCount += delta;
			this._orderedCount = Mathf.Clamp(this._orderedCount, 0, this.maxOrderSize);
			if (this._orderInput != null)
			{
				this._orderInput.text = this._orderedCount.ToString();
			}
			this._valueEntered = true;
			this.UpdateCount();
			this.UpdateSlider();
		}

		/// <summary>
		/// Text that does not parse as an integer leaves _orderedCount and _valueEntered unchanged,
		/// but the price and limits are still refreshed. A parsed value is stored without clamping.
		/// </summary>
		public void OnInputChanged()
		{
			int enteredCount = -1;
			if (int.TryParse(this._orderInput.text, out enteredCount))
			{
				this._orderedCount = enteredCount;
				this._valueEntered = true;
			}
			this.UpdateCount();
		}

		/// <summary>
		/// Maps the slider fraction to a count. For example, with MaxOrderCount 10 and slider 0.34,
		/// RoundToInt(3.4) gives 3.
		/// </summary>
		public void OnSliderChanged()
		{
			if (this._conveyor == null || this._programmaticalChangesEnabled)
			{
				return;
			}
			this._orderedCount = Mathf.RoundToInt(this._orderSlider.sliderValue * (float)this._conveyor.MaxOrderCount);
			if (this._orderInput != null)
			{
				this._orderInput.text = this._orderedCount.ToString();
			}
			this._valueEntered = true;
			this.UpdateCount();
		}

		/// <summary>
		/// The inverse of OnSliderChanged: count 3 of MaxOrderCount 10 sets the slider to 0.3.
		/// </summary>
		private void UpdateSlider()
		{
			this._programmaticalChangesEnabled = true;
			if (this._orderSlider != null)
			{
				this._orderSlider.sliderValue = (float)this._orderedCount / (float)this._conveyor.MaxOrderCount;
			}
			this._programmaticalChangesEnabled = false;
		}

		private void OnIcreaseOrderCount(int count)
		{
			this.InputChanged(count);
		}

		private void OnDecreaseOrderCount(int count)
		{
			this.InputChanged(-count);
		}

		/// <summary>
		/// Price and the limit warning are always refreshed. For an assigned, unfinished conveyor
		/// the max-order panel is hidden and the method stops there. For building products it stops
		/// before the maximum is computed.
		/// </summary>
		private void UpdateCount()
		{
			this.UpdatePrice();
			this.UpdateHigherThanLimit();
			if (this._conveyor.IsAssigned && !this._conveyor.IsCompleted)
			{
				if (this._maxOrderParent != null)
				{
					this._maxOrderParent.SetActive(false);
				}
				return;
			}
			if (Entity.EntityTypeToCategory(this._conveyor.ResultType) == EntityCategory.Building)
			{
				return;
			}
			this.UpdateInput();
			if (this._maxOrderParent != null)
			{
				this._maxOrderParent.gameObject.SetActive(true);
			}
			this.maxOrderSize = this.GetMaxOrder();
			if (this._maxOrder != null)
			{
				this._maxOrder.text = string.Concat(new object[]
				{
					AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_MAX_ORDER"),
					" ",
					this.maxOrderSize,
					"/",
					this._conveyor.MaxOrderCount
				});
				// Turns red when the pending count exceeds what can be ordered. For example,
				// maxOrderSize 5 with 6 entered shows red.
				this._maxOrder.color = ((this.maxOrderSize >= this._orderedCount) ? Color.white : Color.red);
			}
		}

		/// <summary>
		/// Prices at least one unit. Before any entry, or at count 0, the cost of one product is
		/// shown; an entered 4 shows four times the per-product duration and each resource amount.
		/// </summary>
		private void UpdatePrice()
		{
			int shownCount = this._orderedCount;
			if (shownCount == 0 || !this._valueEntered)
			{
				shownCount = 1;
			}
			if (this._requiredDuration != null)
			{
				this._requiredDuration.UpdateDurationRequirement(this._conveyor.DurationPerOneProduct * shownCount);
			}
			EntityContainer price = this._conveyor.Price;
			int requirementIndex = 0;
			// Fills requirement slots in the price's key order. Price entries beyond the number of
			// slots are not shown, and the loop below blanks unused slots.
			foreach (EntityType current in price.Quantities.Keys)
			{
				if (requirementIndex >= this._requiredResources.Count)
				{
					break;
				}
				int quantity = price.GetQuantityInEntityType(current) * shownCount;
				BaseView2.ShownBase.EnoughResources(current, quantity);
				this._requiredResources[requirementIndex].UpdateResourceRequirement(current, quantity, BaseView2.ShownBaseId);
				requirementIndex++;
			}
			for (int i = requirementIndex; i < this._requiredResources.Count; i++)
			{
				this._requiredResources[i].UpdateRequirement(string.Empty, true, false);
			}
			if (this._notEnoughResources != null)
			{
				// The slots above show each resource's scaled amount, while this warning checks
				// the whole price scaled by the shown count at once.
				price = price.Clone();
				price.Multiply((float)shownCount, true);
				this._notEnoughResources.gameObject.SetActive(BaseView2.ShownBase.FullControl && !BaseView2.ShownBase.EnoughResources(price));
			}
			if (this._energyPriceLabel != null)
			{
				this._energyPriceLabel.text = this._conveyor.AutoPausableEnergyConsumption.ToString();
			}
			if (this._workersPriceLabel != null)
			{
				this._workersPriceLabel.text = this._conveyor.AutoPausableWorkersConsumption.ToString();
			}
			if (this._productionDurationBuffedIcon != null)
			{
				// The icon appears only when buffs change the per-product duration. It is green
				// and upright when the duration is at or below the initial value, and red and
				// flipped 180° about X when it is longer.
				this._productionDurationBuffedIcon.gameObject.SetActive(this._conveyor.DurationPerOneProduct != this._conveyor.InitialDurationPerOneProduct);
				this._productionDurationBuffedIcon.color = ((this._conveyor.InitialDurationPerOneProduct >= this._conveyor.DurationPerOneProduct) ? Color.green : Color.red);
				this._productionDurationBuffedIcon.transform.localRotation = ((this._conveyor.InitialDurationPerOneProduct >= this._conveyor.DurationPerOneProduct) ? Quaternion.Euler(new Vector3(0f, 0f, 0f)) : Quaternion.Euler(new Vector3(180f, 0f, 0f)));
			}
		}

		/// <summary>
		/// Shows the warning when the pending count exceeds free storage, or when storage is full,
		/// even for a count of 0.
		/// </summary>
		private void UpdateHigherThanLimit()
		{
			if (this._higherThanLimit == null)
			{
				return;
			}
			int freeCapacity = this.GetFreeCapacity();
			EntityContainer orderPrice = this._conveyor.Price.Clone();
			orderPrice.Multiply((float)this._orderedCount, true);
			if (freeCapacity < this._orderedCount || freeCapacity == 0)
			{
				this._higherThanLimit.gameObject.SetActive(true);
			}
			else
			{
				this._higherThanLimit.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Takes the tightest of three limits. For example, MaxOrderCount 10, an affordable 6 and
		/// free storage 8 give 6.
		/// </summary>
		private int GetMaxOrder()
		{
			int maxOrderCount = this._conveyor.MaxOrderCount;
			int maxOrderByPrice = this._conveyor.MaxOrderSizeByPrice();
			int freeCapacity = this.GetFreeCapacity();
			return Mathf.Min(new int[]
			{
				maxOrderCount,
				maxOrderByPrice,
				freeCapacity
			});
		}

		/// <summary>
		/// If the price contains a positive amount of any type in the product's own category,
		/// storage is treated as unlimited (int.MaxValue). Otherwise it returns base capacity for
		/// that category minus what the shown player holds there, floored at 0. For example,
		/// capacity 50 with 53 stored gives 0.
		/// </summary>
		private int GetFreeCapacity()
		{
			EntityCategory entityCategory = Entity.EntityTypeToCategory(this._conveyor.ResultType);
			EntityContainer price = this._conveyor.Price;
			var categoryTypes = Entity.ReturnAllEntityTypeByCategory(entityCategory);
			foreach (EntityType key in categoryTypes)
			{
				if (price.Quantities.ContainsKey(key))
				{
					if (price.GetQuantityInEntityType(key) > 0)
					{
						return int.MaxValue;
					}
				}
			}
			int storageCapacity = BaseView2.ShownBase.GetStorageCapacity(entityCategory);
			int storedCount = BaseView2.ShownPlayer.EntitiesCountByCategoryOnBase(entityCategory, BaseView2.ShownBaseId);
			int freeCapacity = storageCapacity - storedCount;
			if (freeCapacity < 0)
			{
				return 0;
			}
			return freeCapacity;
		}

		private void DisableWaiting()
		{
			if (this._pauseWaiting != null)
			{
				this._pauseWaiting.Hide();
			}
			if (this._instantWaiting != null)
			{
				this._instantWaiting.Hide();
			}
			if (this._orderCountWaiting != null)
			{
				this._orderCountWaiting.Hide();
			}
			if (this._orderMaxWaiting != null)
			{
				this._orderMaxWaiting.Hide();
			}
		}

		/// <summary>
		/// Sends the current IsPaused value with the request. Products outside the Building
		/// category go through the factory controller; building products go through the building
		/// modification controller. The response only hides the overlay.
		/// </summary>
		public void PauseResumeButtonClick()
		{
			this.UpdateButtons();
			bool isUnitProduct = Entity.EntityTypeToCategory(this._conveyor.ResultType) != EntityCategory.Building;
			long buildingId = this._conveyor.BuildingId;
			this._pauseWaiting.ShowWaiting();
			if (isUnitProduct)
			{
				FactoryController.SendPauseResumeConveyor(this._conveyor.Id, buildingId, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, this._conveyor.IsPaused, new NetworkCommands.SendToServerResponseDelegate(this.OnPauseResponse));
			}
			else
			{
				BuildingModificationConveyorController.SendPauseResumeConveyor(this._conveyor.Id, buildingId, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, this._conveyor.IsPaused, new NetworkCommands.SendToServerResponseDelegate(this.OnPauseResponse));
			}
		}

		private void OnPauseResponse(CommandData responseData, CommandData requestData)
		{
			this._pauseWaiting.Hide();
		}

		/// <summary>
		/// Refuses while paused. Otherwise it asks the player to confirm the deuterium price
		/// derived from the remaining time, and sends nothing before that confirmation.
		/// </summary>
		public void InstantButtonClick()
		{
			if (this._conveyor.IsPaused)
			{
				PopUpController.Instance.showAlertWithMessageKey(AstroLordsLocalization.getValue("START_CONVEYOUR_BEFORE"), new object[0]);
				return;
			}
			int instantCompletionPrice = BaseLogic.BuildingConfig.GetInstantCompletionPrice(this._conveyor.RemainingTime);
			SpendingConfirmationPopup.Show(new Action<bool>(this.OnInstantCompleteConfirmClick), AstroLordsLocalization.getValue("CONSTRUCTION_CONVEYOR_FINISH_ONE_CONSTRUCTION"), instantCompletionPrice, CurrencyType.DEUTERIUM);
		}

		/// <summary>
		/// The request is sent and the overlay shown only after confirmation. The completion sound
		/// plays only when the response reports success.
		/// </summary>
		public void OnInstantCompleteConfirmClick(bool confirmed)
		{
			if (!confirmed)
			{
				return;
			}
			this._instantWaiting.ShowWaiting();
			this._sentInstantCompleteBuildingId = this._conveyor.BuildingId;
			FactoryController.SendCompleteOneProduction(this._conveyor.BuildingId, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, this._conveyor.Id, new Action<bool>(this.OnInstantCompleteResponse));
		}

		private void OnInstantCompleteResponse(bool success)
		{
			this._instantWaiting.Hide();
			if (success)
			{
				SoundController.Instance.FinishFactoryConveyorSound();
			}
		}

		/// <summary>
		/// Caps the count at MaxOrderCount, then blocks with an alert if it exceeds free storage or
		/// the affordable amount, checked in that order. A count of 0 passes both checks and is
		/// then ignored by OrderCount.
		/// </summary>
		public void OrderButtonClick()
		{
			if (this._orderedCount > this._conveyor.MaxOrderCount)
			{
				this._orderedCount = this._conveyor.MaxOrderCount;
			}
			if (this._orderedCount > this.GetFreeCapacity())
			{
				PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_CAPACITY", new object[0]);
				return;
			}
			if (this._orderedCount > this._conveyor.MaxOrderSizeByPrice())
			{
				PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_RESOURCES", new object[0]);
				return;
			}
			this.OrderCount(this._orderedCount, this._orderCountWaiting);
		}

		/// <summary>
		/// Orders the minimum from GetMaxOrder. The alerts fire only when storage or affordability
		/// is exactly 0, since either makes that minimum 0.
		/// </summary>
		public void OrderMaxButtonClick()
		{
			this.maxOrderSize = this.GetMaxOrder();
			if (this.GetFreeCapacity() == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_CAPACITY", new object[0]);
				return;
			}
			if (this._conveyor.MaxOrderSizeByPrice() == 0)
			{
				PopUpController.Instance.showAlertWithMessageKey("NOT_ENOUGH_RESOURCES", new object[0]);
				return;
			}
			this.OrderCount(this.maxOrderSize, this._orderMaxWaiting);
		}

		/// <summary>
		/// Writes the count into the input and runs OnInputChanged so _orderedCount and the shown
		/// price match what is sent; a count of 0 sends nothing. If any conveyor of the parent
		/// building is already assigned, the order needs a second conveyor. That costs deuterium,
		/// so it is confirmed first and sent with true instead of false.
		/// </summary>
		private void OrderCount(int orderedCount, WaitingArrowWithBlackout blackout)
		{
			this._orderInput.text = orderedCount.ToString();
			this.OnInputChanged();
			if (orderedCount > 0)
			{
				if (!this.FactoryIsCurrentlyProducing)
				{
					blackout.ShowWaiting();
					FactoryController.SendProduce(this._conveyor.BuildingId, BaseView2.ShownBaseId, BaseView2.ShownBase.Index, BaseView2.ShownPlayer.Id, this._conveyor.ResultType, orderedCount, false, delegate(CommandData response, CommandData request)
					{
						this.OnProduceResponse(response, request, blackout);
					});
				}
				else
				{
					SpendingConfirmationPopup.Show(delegate(bool confirmed)
					{
						this.OrderInSecondConveyorConfirmed(confirmed, orderedCount, blackout);
					}, AstroLordsLocalization.getValue("CONSTRUCTION_CONVEYOR_START_SECOND_CONVEYOUR"), AppGlobalVariables.PriceForStartSecondConveyour.Deuterium, CurrencyType.DEUTERIUM);
				}
			}
		}

		private void OnProduceResponse(CommandData responseData, CommandData requestData, WaitingArrowWithBlackout blackout)
		{
			blackout.Hide();
		}

		/// <summary>
		/// True when the parent is a producing building with at least one assigned conveyor,
		/// including this one. A parent of any other type counts as idle.
		/// </summary>
		private bool FactoryIsCurrentlyProducing
		{
			get
			{
				IReadonlyProducingBuildingModel readonlyProducingBuildingModel = this._conveyor.ParentBuilding as IReadonlyProducingBuildingModel;
				if (readonlyProducingBuildingModel == null)
				{
					return false;
				}
				foreach (IReadonlyConveyorModel current in readonlyProducingBuildingModel.Conveyors)
				{
					if (current.IsAssigned)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// The count is capped at maxOrderSize as it stands when the player confirms. That value
		/// may have changed since the popup opened if UpdateCount ran in the meantime.
		/// </summary>
		private void OrderInSecondConveyorConfirmed(bool confirmed, int orderedCount, WaitingArrowWithBlackout blackout)
		{
			if (!confirmed)
			{
				return;
			}
			if (orderedCount > this.maxOrderSize)
			{
				orderedCount = this.maxOrderSize;
			}
			this._orderInput.text = orderedCount.ToString();
			if (orderedCount > 0)
			{
				blackout.ShowWaiting();
				FactoryController.SendProduce(this._conveyor.BuildingId, BaseView2.ShownBaseId, BaseView2.ShownBase.Index, BaseView2.ShownPlayer.Id, this._conveyor.ResultType, orderedCount, true, delegate(CommandData response, CommandData request)
				{
					this.OnProduceResponse(response, request, blackout);
				});
			}
		}

		public void ShowProductionTime(GameObject sender)
		{
			BuffableView.ShowInitialAndBuffedValue(this._conveyor.InitialDurationPerOneProduct.ToDayHourMinutesSecondsString(3), this._conveyor.DurationPerOneProduct.ToDayHourMinutesSecondsString(3));
		}

		/// <summary>
		/// The bar updates only when both the progress slider and the countdown label exist. The
		/// countdown text checks for queued first, then paused, and otherwise shows a coloured
		/// completion prefix followed by TimeLeft. The bracketed tags open and close an NGUI colour
		/// span.
		/// </summary>
		private void UpdateProgress()
		{
			if (this._upgradeProgress != null && this._upgradeProcessCountdown != null && this._conveyor != null)
			{
				this._upgradeProgress.sliderValue = this._conveyor.Progress;
				string colorStart = "[FFB300]";
				string colorEnd = "[-]";
				this._upgradeProcessCountdown.text = ((!this._conveyor.IsInQueue) ? ((!this._conveyor.IsPaused) ? (colorStart + AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_COMPLETED_IN") + colorEnd + this._conveyor.TimeLeft) : AstroLordsLocalization.getValue("CONVEYOR_PAUSED")) : AstroLordsLocalization.getValue("CURRENTBUILDING_PRODUCTION_IN_QUEUE"));
			}
			if (this._upgradeProgressLabel != null && this._conveyor != null)
			{
				// Progress is a 0..1 fraction, so 0.456 shows as 46%.
				this._upgradeProgressLabel.text = Mathf.RoundToInt(this._conveyor.Progress * 100f).ToString() + "%";
			}
		}

		public void OpenConveyorDetailsClick()
		{
			BuildingPopup.Instance.FactoryView.ShowConveyorDetails(this._conveyor);
		}
	}
}
