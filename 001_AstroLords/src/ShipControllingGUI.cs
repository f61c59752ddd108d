/*
 * Turns player input into weapon shots for the current battle ship and draws the HUD for them:
 * weapon slot buttons, energy, hotkeys, the aiming arrow, and an edit mode for moving the buttons
 * around. Each frame, Update calls UpdateShooting, which reads mouse and hotkey state and works
 * out the press phase. On a press it selects a slot. While the press is held it turns the cursor's
 * offset from the ship into an angle and power. On release it calls OnShootPressed. Aim is stored
 * in static dictionaries keyed by trajectory type, so weapons of the same type share one aim.
 * Other views reach the active instance through the static InstanceWithWeaponSlots, which OnEnable
 * sets and OnDisable clears.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Domain;
using AstroLords;
using Assets.Scripts.AstroLords.Core;
using AstroLords.Battle;
using AstroLords.Common;
using AstroLords.Player.FeatureModels.PaidFeatures.View;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Player.Icons;
using AstroLords.Settings;
using AstroLords.View;
using Battle;
using Battle.Weapons;
using ShootTrajectorySettingsType = Battle.Weapons.ShellConfig.ShootTrajectorySettingsType;
using Battle.Weapons.UpgradableConfigs;
using QuantumTheory;
using AstroLords.Graphics;

public class ShipControllingGUI : ShipGUI
{
	/// <summary>
	/// A press shorter than this many seconds on a draggable slot counts as a tap and fires with
	/// the stored aim.
	/// </summary>
	const float PressDragTreshold = 0.3f;
	/// <summary>
	/// Power runs from 0 to this value, and the power sprites fill by power / MaxPower.
	/// </summary>
	const int MaxPower = 100;

	[SerializeField] GameObject _controllingParent;

	[SerializeField] GameObject _weaponSlotsParent;
	[SerializeField] UITable _weaponSlotsTable;
	[SerializeField] List<Transform> _weaponSlotsPositions;
	[SerializeField] List<BattleWeaponButtonView> _shownSlots = new List<BattleWeaponButtonView>();
	[SerializeField] BattleWeaponButtonView _slotPrefab;

	[SerializeField] HotkeysBattleView _hotkeys;

	//----------------
	[SerializeField] UISprite _energy;
	[SerializeField] GameObject _notEnoughEnergy;
	[SerializeField] UILabel _energyValue;

	/// <summary>
	/// Only an instance that has a slot prefab registers itself here in OnEnable, so the static
	/// helpers act on the battle GUI that owns the weapon buttons.
	/// </summary>
	static ShipControllingGUI _instanceWithWeaponSlots = null;
	public static ShipControllingGUI InstanceWithWeaponSlots
	{
		get
		{
			return _instanceWithWeaponSlots;
		}
	}
	
	/// <summary>
	/// Returns null instead of throwing when no battle GUI is active or the index falls outside the
	/// shown buttons.
	/// </summary>
	public static Transform GetTutorialButton(int slotInd)
	{
		if (InstanceWithWeaponSlots == null || InstanceWithWeaponSlots._shownSlots == null || slotInd < 0 || slotInd >= InstanceWithWeaponSlots._shownSlots.Count)
			return null;
		return InstanceWithWeaponSlots._shownSlots[slotInd].transform;
	}

	/// <summary>
	/// Twelve regular slots plus one extra slot that SetShip shows only when that slot has ammo.
	/// </summary>
	private const int maxSlots = 13;
	/// <summary>
	/// With a UI table, the buttons are laid out by the table. Without one, each button copies the
	/// local position of the matching entry in _weaponSlotsPositions, which needs at least as many
	/// entries as there are shown buttons.
	/// </summary>
	void SetDefaultShellPositions()
	{
		if (_weaponSlotsTable != null)
		{
			//  временное решение - перестроить коллекцию в следущем кадре
			//  (скрытие UI-таблицы больше не удаляет айтемы из неё)
			MonoBehaviourInstance.ExecuteAfterDelay(0.03f, () =>
			{
				if (_weaponSlotsTable.enabled)
					_weaponSlotsTable.Reposition();
			});
		}
		else
		{
			for (int i = 0; i < _shownSlots.Count; i++)
				_shownSlots[i].transform.localPosition = _weaponSlotsPositions[i].localPosition;
		}
	}

	[SerializeField] private Material _greenLine;
	[SerializeField] private Material _redLine;
	/// <summary>
	/// Creates all 13 buttons up front from the hidden prefab. It then fills both aim dictionaries
	/// with 0 for every trajectory type, so that lookups by any weapon type find a key, and loads
	/// the saved button positions.
	/// </summary>
	void Awake()
	{
		if (_slotPrefab != null)
		{
			_slotPrefab.gameObject.SetActive(false);
			AppUtils.AdjustViewsCount(_shownSlots, _weaponSlotsParent, _slotPrefab, maxSlots, true);
			SetDefaultShellPositions();
		}

		if (_draggingViewParent != null)
			startDraggingAngles = _draggingViewParent.transform.localEulerAngles;

		SelectedAngleByWeaponType = new Dictionary<ShootTrajectorySettingsType, int>();
		SelectedPowerByWeaponType = new Dictionary<ShootTrajectorySettingsType, int>();
		foreach (ShootTrajectorySettingsType type in Enum.GetValues(typeof(ShootTrajectorySettingsType)))
		{
			SelectedAngleByWeaponType.Add(type, 0);
			SelectedPowerByWeaponType.Add(type, 0);
		}

		InitPositions(false);
	}

	/// <summary>
	/// The hotkey view stays hidden while a replay plays, even when hotkeys are turned on.
	/// </summary>
	void InitHotkeys()
	{
		if (_hotkeys == null)
			return;

		var show = GraphicsSettingBehaviour.HotkeysShown && !BattleRepeatController.ReplayIsPlaying;

		_hotkeys.gameObject.SetActive(show);
		_hotkeys.Init(BattleInstance.CurrentShip.WeaponManager.Weapons);
	}

	float _energyAlertRemainingTime;
	/// <summary>
	/// Starts the blink timer for the shared "not enough energy" indicator, which UpdateAlert
	/// counts down each frame. Nothing is shown on the slot button itself.
	/// </summary>
	public static void OnShootPressedFailByEnergy(int slotIndex)
	{
		if (slotIndex >= _instanceWithWeaponSlots._shownSlots.Count)
			return;
		_instanceWithWeaponSlots._energyAlertRemainingTime = BattleWeaponButtonView.AlertBlinkDuration;
	}

	public static void OnShootPressedFailByCooldown(int slotIndex)
	{
		if (slotIndex >= _instanceWithWeaponSlots._shownSlots.Count)
			return;
		_instanceWithWeaponSlots._shownSlots[slotIndex].ShowNotFinishedCooldownAlert();
	}

	void UpdateAlert()
	{
		_energyAlertRemainingTime = BattleWeaponButtonView.UpdateAlert(_notEnoughEnergy, _energyAlertRemainingTime);
	}

	/// <summary>
	/// Leaving edit mode through OnDraggingShellsCanceled reloads the positions, so buttons moved
	/// but not confirmed go back to where they were.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		if (DraggingShellsEnabled)
			OnDraggingShellsCanceled();
		if (_instanceWithWeaponSlots == this)
			_instanceWithWeaponSlots = null;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Если это боевой GUI - сохранём ссылку на себя
		if (_slotPrefab != null)
			_instanceWithWeaponSlots = this;
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// The 13th slot (index 12) gets a button only when it has ammo, so 12 or 13 buttons are shown.
	/// Assigning the same ship again does nothing, which keeps the current selection.
	/// </summary>
	public override void SetShip(ShipBase ship)
	{
		if (_ship == ship)
			return;

		var shownCount = 12;
		if (ship.WeaponManager[12].Ammo > 0)
			shownCount++;

		AppUtils.AdjustViewsCount(_shownSlots, _weaponSlotsParent, _slotPrefab, shownCount, true);

		base.SetShip(ship);

		if (_slotPrefab != null)
		{
			for (int i = 0; i < _shownSlots.Count; i++)
				_shownSlots[i].Show(_ship.WeaponManager[i], i);
		}

		// Clearing the selection and the previous press state stops a press that started on the
		// old ship from carrying over as a hold.
		SelectedSlotIndex = -1;
		_prevPressed = false;

		InitHotkeys();
	}

	protected override void Update()
	{
		base.Update();

		if (_ship == null)
			return;

		// Controls, aiming and shooting are skipped while buttons are being rearranged. Only
		// UpdateDragging runs then.
		if (_controllingParent != null && !DraggingShellsEnabled)
		{
			var show = !_ship.IsRetreating;
			if (show != _controllingParent.activeSelf)
				_controllingParent.SetActive(show);

			if (InstanceWithWeaponSlots == this)
				UpdateAlert();

			UpdateShooting();
			UpdateDraggingView();

			// The label floors both values, so 37.8 energy out of 100 reads "37/100".
			if (_energy != null)
				_energy.fillAmount = _ship.Energy / _ship.MaxEnergy;

			if (_energyValue != null)
				_energyValue.text = string.Format("{0}/{1}", Mathf.FloorToInt(_ship.Energy), Mathf.FloorToInt(_ship.MaxEnergy));

			// The arrow is green only when the selected weapon passes the ship's general use check
			// and its cooldown check. Otherwise it is red.
			if (_dragArrow != null && SelectedSlotIndex >= 0 && SelectedSlotIndex < maxSlots)
				SetDraggingArrowColor(BattleInstance.CurrentShip.CanUseWeapon(SelectedSlotIndex) && BattleInstance.CurrentShip.CanUseWeaponByCooldown(SelectedSlotIndex));
		}

		UpdateDragging();
	}

	public void SetDraggingArrowColor(bool canShoot)
	{
		Material mat = canShoot ? _greenLine : _redLine;
		if (_dragArrow.material != mat)
			_dragArrow.material = mat;
	}

	public static void OnShootPressedSuccess(int slotIndex)
	{
		if (slotIndex >= _instanceWithWeaponSlots._shownSlots.Count)
			return;

		_instanceWithWeaponSlots._shownSlots[slotIndex].ShowShotSuccessAlert();
	}

	public static void OnShootPressedFailByOtherRestrictions(int slotIndex)
	{
		if (slotIndex >= _instanceWithWeaponSlots._shownSlots.Count)
			return;

		_instanceWithWeaponSlots._shownSlots[slotIndex].ShowOtherRestrictionsAlert();
	}
	
	#region Weapon targeting
	/// <summary>
	/// -1 means no slot is selected.
	/// </summary>
	public static int SelectedSlotIndex { get; private set; }
	
	public static Weapon GetSelectedWeapon(int selectedSlot)
	{
		if (BattleInstance.CurrentShip == null) return null;
		return BattleInstance.CurrentShip.WeaponManager[selectedSlot];
	}

	public static Weapon SelectedWeapon { get { return GetSelectedWeapon(SelectedSlotIndex); } }
	public static EntityType SelectedWeaponType { get { var weapon = SelectedWeapon; return null != weapon ? weapon.Type : EntityType.None; } }

	static ShootTrajectorySettingsType GetSelectedWeaponType(int selectedSlot)
	{
		var weapon = GetSelectedWeapon(selectedSlot);
		if (weapon != null)
			return ShellConfig.GetTrajectorySettingsType(weapon.Type);
		
		return ShootTrajectorySettingsType.None;
	}

	/// <summary>
	/// Angle and power are looked up by the trajectory type of the weapon in the slot, not by the
	/// slot. Two weapons with the same type share one aim.
	/// </summary>
	public static int GetSelectedAngle(int slotIndex)
	{
		return SelectedAngleByWeaponType[GetSelectedWeaponType(slotIndex)];
	}

	public static int SelectedAngle
	{
		get { return SelectedAngleByWeaponType[GetSelectedWeaponType(SelectedSlotIndex)]; }
	}

	static void SetSelectedAngle(int slotIndex, int angle)
	{
		SelectedAngleByWeaponType[GetSelectedWeaponType(slotIndex)] = angle;
	}

	public static int GetSelectedPower(int slotIndex)
	{
		return SelectedPowerByWeaponType[GetSelectedWeaponType(slotIndex)];
	}

	public static int SelectedPower
	{
		get { return SelectedPowerByWeaponType[GetSelectedWeaponType(SelectedSlotIndex)]; }
	}

	static void SetSelectedPower(int slotIndex, int power)
	{
		SelectedPowerByWeaponType[GetSelectedWeaponType(slotIndex)] = power;
	}

	private static Dictionary<ShootTrajectorySettingsType, int> SelectedAngleByWeaponType;
	private static Dictionary<ShootTrajectorySettingsType, int> SelectedPowerByWeaponType;

	/// <summary>
	/// Every button refreshes its own highlight after the index changes.
	/// </summary>
	public static void SetSelectedSlot(int slotIndex)
	{
		SelectedSlotIndex = slotIndex;
		for (int i = 0; i < _instanceWithWeaponSlots._shownSlots.Count; i++)
			_instanceWithWeaponSlots._shownSlots[i].UpdateSelected();
	}

	void OnSlotPressStarted(int slotInd)
	{
		Weapon wpn = BattleInstance.CurrentShip.WeaponManager[slotInd];
		if (wpn == null || wpn.Type == EntityType.None)
			return;

		SetSelectedSlot(wpn.SlotIndex);
	}

	bool SlotIsDraggable(int slotInd)
	{
		Weapon wpn = BattleInstance.CurrentShip.WeaponManager[slotInd];
		if (wpn == null || wpn.Type == EntityType.None)
			return false;

		return Battle.Weapons.ShellConfig.WeaponShootingIsDraggable(wpn.Type);
	}

	/// <summary>
	/// Decides whether releasing a slot fires. If this press just changed the selection, ended over
	/// the interface, the slot is draggable and no hotkey is aiming, the press only selects; a
	/// later press fires. After that, the selection is cleared on mobile or when the
	/// reset-after-shot setting is on. A draggable slot then fires with its stored aim if the press
	/// was a tap or ended over the battlefield. A non-draggable slot always fires with angle and
	/// power 0.
	/// </summary>
	void OnSlotPressEnd(int slotInd, bool overInterfaces)
	{
		int slotIndex = slotInd;

		Weapon wpn = BattleInstance.CurrentShip.WeaponManager[slotIndex];
		if (wpn == null || wpn.Type == EntityType.None)
			return;

		bool slotIsDraggable = SlotIsDraggable(slotInd);
		if (_currPressChangedSelectedSlot && overInterfaces && slotIsDraggable && !_targetingWithHotKeys)
			return;

		if (AppGlobalVariables.MobileUI || SettingsController.GetSetting(SettingsController.SettingsEnum.BattleResetWeaponAfterShot))
			SetSelectedSlot(-1);

		if (slotIsDraggable)
		{
			if (Time.time < _pressStartTime + PressDragTreshold || !overInterfaces)
				OnShootPressed(slotIndex, GetSelectedAngle(slotIndex), GetSelectedPower(slotIndex));
		}
		else
			OnShootPressed(wpn.SlotIndex, 0, 0);
	}

	public static bool IsTargeting
	{
		get
		{
			return InstanceWithWeaponSlots != null && InstanceWithWeaponSlots._isTargeting;
		}
	}

	public bool CursorOverInterfaces
	{
		get;
		private set;
	}

	bool _targetingWithHotKeys = false;
	int _lastHotKeySlotPressed = -1;

	bool _prevPressed = false;
	bool _currPressChangedSelectedSlot = false;
	bool _isTargeting = false;
	float _pressStartTime;

	/// <summary>
	/// Runs only on the registered instance and works as a three-phase state machine: just pressed,
	/// held, and released. A hotkey for a draggable weapon acts as a press and starts hotkey
	/// aiming, which goes on until the mouse button is released. During hotkey aiming, a click
	/// fires: the press frame counts as holding and the release frame fires.
	/// </summary>
	void UpdateShooting()
	{
		if (InstanceWithWeaponSlots != this || BattleInstance.CurrentShip == null) return;
		bool pressed = AstroInput.GetMouseButton(0);

		Collider touchedCollider = InertialCameraManager.GetColliderUnderCursor();
		// Any collider under the cursor, or a popup that closed in this loop, counts as the
		// interface. This keeps such clicks from turning into shots.
		CursorOverInterfaces = touchedCollider != null || PopUpController.PopupsClosedInCurrLoop;

		// With movement selected, the weapon buttons do not block aiming, so the ship can be moved
		// onto the area the buttons cover.
		if (SelectedWeaponType == EntityType.Move && ColliderIsWeaponGUI(touchedCollider))
			CursorOverInterfaces = false;
		
		_isTargeting = false;
		
		// Пробуем прокинуть стрельбу по хоткеям. Прокидываем нажатия на недраггаемые снаряды первыми
		// чтобы они срабатывали с наивысшим приоритетом
		int hotKeySlotPressed = GetHotKeyIndPressed();
		bool hotKeyPressedDraggable = SlotIsDraggable(hotKeySlotPressed);
		// A hotkey for a non-draggable weapon fires at once, before any mouse handling in this
		// frame.
		if (!hotKeyPressedDraggable)
		{
			OnSlotPressEnd(hotKeySlotPressed, CursorOverInterfaces);
		}
		
		if (!_prevPressed && pressed || (hotKeySlotPressed != -1 && hotKeyPressedDraggable))	// Только что нажали
		{
			int prevSelectedSlot = SelectedSlotIndex;
			_pressStartTime = Time.time;

			int slotWithMouseOverIndex;
			if (hotKeySlotPressed == -1)
				slotWithMouseOverIndex = GetSlotWithMouseOver(touchedCollider);
			else
				slotWithMouseOverIndex = hotKeySlotPressed;

			bool slotIsDraggable = slotWithMouseOverIndex != -1 && SlotIsDraggable(slotWithMouseOverIndex);
			if (slotWithMouseOverIndex != -1)
			{
				OnSlotPressStarted(slotWithMouseOverIndex);
				if (!slotIsDraggable)
					OnSlotPressEnd(slotWithMouseOverIndex, CursorOverInterfaces);
			}

			// Only a mouse press records whether it changed the selection. A hotkey press instead
			// switches on hotkey aiming, which makes the release logic fire on the next mouse
			// release.
			if (hotKeySlotPressed == -1)
				_currPressChangedSelectedSlot = prevSelectedSlot != SelectedSlotIndex;
			else
				_targetingWithHotKeys = true;
		}
		else if (((_prevPressed && pressed) || (_targetingWithHotKeys && (!_prevPressed || pressed))) && !AstroInput.GetMouseButton(1))              // Удержание
		{
			if (SelectedSlotIndex != -1)
				_isTargeting = true;
		}
		else                                    // Нажатие отпустили
		{
			bool releaseHotkeysPressed = _targetingWithHotKeys && !pressed;
			// A mouse release fires only off the interface. Releasing over a button or popup does
			// not fire the aimed weapon.
			bool releaseMousePressed = _prevPressed && !pressed && !_targetingWithHotKeys && !CursorOverInterfaces;

			
			bool cancelPressed = AstroInput.GetMouseButton(1);

			if (releaseMousePressed || releaseHotkeysPressed || cancelPressed)
			{
				if (!cancelPressed)
					OnSlotPressEnd(SelectedSlotIndex, CursorOverInterfaces);

				_targetingWithHotKeys = false;
				// Forcing pressed to false makes the next frame start from a clean not-pressed
				// state, even with the right button still held.
				pressed = false;
			}

			if (cancelPressed)
				SelectedSlotIndex = -1;
		}

		_prevPressed = pressed;

		// Aim is updated only while holding off the interface, so the last aim taken over the
		// battlefield is kept.
		if (_isTargeting && !CursorOverInterfaces)
			CalculateCurrentAnglePower();
	}

	bool ColliderIsWeaponGUI(Collider collider)
	{
		return GetSlotWithMouseOver(collider) != -1;
	}
	
	/// <summary>
	/// A non-draggable slot fires on the first click. A draggable one fires only when it is already
	/// selected, with the aim stored for its type.
	/// </summary>
	public void OnSlotClick(int slotInd)
	{
		bool slotIsDraggable = SlotIsDraggable(slotInd);
		if (!slotIsDraggable || SelectedSlotIndex == slotInd)
			OnShootPressed(slotInd, GetSelectedAngle(slotInd), GetSelectedPower(slotInd));
	}

	/// <summary>
	/// Returns the lowest slot whose hotkey went down this frame, or -1. Hotkeys are ignored while
	/// chat input is active, so typing does not fire weapons.
	/// </summary>
	int GetHotKeyIndPressed()
	{
		if (ChatView.VisibleChat != null && ChatView.VisibleChat.InputActivated)
			return -1;
		
		for (int i = 0; i < maxSlots; i++)
		{
			if (AstroInput.GetKeyDown(ShootingHotkeys.GetHotkeysBySlot(i)))
				return i;
		}

		return -1;
	}

	int GetSlotWithMouseOver(Collider touchedCollider)
	{
		for (int i = 0; i < _shownSlots.Count; i++)
			if (_shownSlots[i].ContainsCollider(touchedCollider))
				return i;
		
		return -1;
	}
	#endregion

	#region DraggingView
	[SerializeField] GameObject _draggingViewParent;
	[SerializeField] UILabel _dragAngle;
	[SerializeField] List<UIFilledSprite> _powerSprites;

	[SerializeField] LineRenderer _dragArrow;
	[SerializeField] int MaxDrag = 500;
	[SerializeField] int MinDrag = 150;
	[SerializeField] int _minPower = 30;

	Vector3 startDraggingAngles;

	/// <summary>
	/// Draws the aiming arrow from the ship's GUI position. Its length is the cursor's world
	/// distance from the ship, clamped to the min and max drag and converted to GUI units. Its
	/// direction is the stored angle. The gun indicator is turned by the negated angle around its
	/// local x axis.
	/// </summary>
	void UpdateDraggingView()
	{
		if (_draggingViewParent == null || InstanceWithWeaponSlots == null || DraggingShellsEnabled) return;
		
		bool show = !InstanceWithWeaponSlots.CursorOverInterfaces && IsTargeting;
		_draggingViewParent.SetActive(show);
		if (!show) return;
		
		int angle = GetSelectedAngle(SelectedSlotIndex);
		_dragAngle.text = Mathf.RoundToInt(angle).ToString();
		
		int power = GetSelectedPower(SelectedSlotIndex);

		// For example, power 65 gives a fill of 0.65 on every power sprite.
		float powerFactor = power / (float)MaxPower;
		foreach (UIFilledSprite sprite in _powerSprites)
			sprite.fillAmount = powerFactor;

		// Debug: начало
		Vector3 touchPos = AstroInput.mousePosition;

		Vector3 shipPos;
		if (SelectedWeaponType == EntityType.Move)
		{
			shipPos = GetShipGUIPos();
		}
		else
		{
			shipPos = GetShipGUIPos();
			if (shipScreenPos != null)
				shipScreenPos.position = shipPos;
			Vector3 touchPointInWorld = UICamera.currentCamera.ScreenToWorldPoint(touchPos);
			if (cursorScreenPos != null)
				cursorScreenPos.position = touchPointInWorld;
		}

		// Debug: конец

		float dragResult = Mathf.Clamp(CurrDragInWorld(), MinDragInWorld(), MaxDragInWorld());
		dragResult = WorldToGUIDistance(dragResult);

		shipPos.z = 1;
		_dragArrow.SetPosition(0, shipPos);
		_dragArrow.SetPosition(1, shipPos + Quaternion.AngleAxis(angle, Vector3.forward) * new Vector3(dragResult, 0, 0));

		Vector3 gunAngle = startDraggingAngles;
		gunAngle.x = GeometryUtils.correctAngle(-angle);
		_draggingViewParent.transform.localEulerAngles = gunAngle;
	}

	/// <summary>
	/// For movement, the limit is the move range from config. For other weapons, it is MaxDrag
	/// screen pixels projected onto the battle plane.
	/// </summary>
	float MaxDragInWorld()
	{
		float result;
		if (SelectedWeaponType == EntityType.Move)
		{
			result = CalcMaxMoveDist();
		}
		else
		{
			result = ScreenToWorldDistance(MaxDrag);
		}

		return result;
	}

	float MinDragInWorld()
	{
		float result;
		if (SelectedWeaponType == EntityType.Move)
		{
			result = 0;
		}
		else
		{
			result = ScreenToWorldDistance(MinDrag);
		}

		return result;
	}

	/// <summary>
	/// Measures the horizontal gap between two world points after mapping both into GUI space. Only
	/// the x difference counts.
	/// </summary>
	float WorldToGUIDistance(float worldDist)
	{
		Vector3 p1 = GuiPanelAutoPosition.TransformWorldPosToGUIPos(Vector3.zero, 0f);
		Vector3 p2 = GuiPanelAutoPosition.TransformWorldPosToGUIPos(new Vector3(worldDist, 0, 0), 0f);
		return Mathf.Abs(p1.x - p2.x);
	}

	/// <summary>
	/// Projects screen x = 0 and x = screenDist onto the battle camera's z = 0 plane and returns
	/// the distance between them along x. For example, MaxDrag 500 becomes the world length that
	/// 500 pixels cover on screen.
	/// </summary>
	float ScreenToWorldDistance(float screenDist)
	{
		Vector3 worldPoint1 = ScreenToWorldPoint(Vector3.zero);
		Vector3 worldPoint2 = ScreenToWorldPoint(new Vector3(screenDist, 0f, 0f));
		return Mathf.Abs(worldPoint1.x - worldPoint2.x);
	}

	Vector3 ScreenToWorldPoint(Vector3 screenPos)
	{
		var rayIn3dWorld = BattleCameraController.Instance.BattleSceneCamera.ScreenPointToRay(screenPos);
		return BattleCameraController.Get0ZPoint(rayIn3dWorld);
	}


	/// <summary>
	/// Uses the ship's world position and the cursor projected onto the battle plane, with z
	/// ignored.
	/// </summary>
	float CurrDragInWorld()
	{
		Vector3 touchPoint = ScreenToWorldPoint(AstroInput.mousePosition);

		Vector3 shipPos = BattleInstance.CurrentShip.transform.position;
		touchPoint.z = 0;
		shipPos.z = 0;

		return Vector3.Distance(shipPos, touchPoint);
	}

	/// <summary>
	/// Works out to Velocity × PowerMultiply × 100. For example, Velocity 0.02 and PowerMultiply 5
	/// give 0.02 × 1000 × 0.5 = 10 world units.
	/// </summary>
	float CalcMaxMoveDist()
	{
		WeaponBattleConfig conf = BattleConfig.Instance.GetWeaponBattleConfig(EntityType.Move);
		float powerMult = conf.PowerMultiply * 0.1f;
		return conf.Velocity * 1000 * powerMult;
	}

	/// <summary>
	/// Constructions may be fired at zero power. Every other category starts at _minPower even with
	/// no drag.
	/// </summary>
	int CalcMinPower()
	{
		var category = ShellConfig.GetWeaponCategory(SelectedWeaponType);
		if (category == WeaponCategory.CONSTRUCTIONS)
			return 0;

		return _minPower;
	}

	Vector3 GetShipGUIPos()
	{
		return GuiPanelAutoPosition.TransformWorldPosToGUIPos(BattleInstance.CurrentShip.transform.position, 0f);
	}

	/// <summary>
	/// Power grows with the drag distance beyond the minimum drag. For example, min 2, max 10 and
	/// cursor at 6 give drag 4 and rate 0.5. With min power 30 that is 30 + 0.5 × 70 = 65. The
	/// angle comes from the screen-space offset from ship to cursor, folded into 0 to 359. A cursor
	/// straight below the ship gives atan2 = −90, which is stored as 270.
	/// </summary>
	public void CalculateCurrentAnglePower()
	{
		if (BattleCameraController.Instance == null || BattleCameraController.Instance.BattleSceneCamera == null || BattleInstance.CurrentShip == null)
			return;

		var touchPoint = (Vector2)AstroInput.mousePosition;

		var shipPosOnScreen = BattleCameraController.Instance.BattleSceneCamera.WorldToScreenPoint(BattleInstance.CurrentShip.transform.position);
		shipPosOnScreen.z = 0f;

		var handlerPos = (Vector3)touchPoint;
		handlerPos.z = 0f;

		var dir = handlerPos - shipPosOnScreen;

		int newPower;

		float maxDrag = MaxDragInWorld();
		float minDrag = MinDragInWorld();
		float drag = Mathf.Clamp(CurrDragInWorld() - minDrag, 0f, maxDrag - minDrag);
		float dragRate = drag / (maxDrag - minDrag);
		int minPower = CalcMinPower();
		newPower = Mathf.Clamp((Mathf.RoundToInt(minPower + dragRate * (MaxPower - minPower))), 0, MaxPower);
		SetSelectedPower(SelectedSlotIndex, newPower);

		var angle = Mathf.RoundToInt(Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI);
		if (angle < 0)
			angle = 360 + angle;

		SetSelectedAngle(SelectedSlotIndex, angle);
	}

	/// <summary>
	/// All three checks run even after one fails, so each failed condition shows its own alert. The
	/// ship fires only if every check passes.
	/// </summary>
	public static void OnShootPressed(int slotIndex, int angle, int power)
	{
		bool allRestrictionsResolved = true;

		if (!BattleInstance.CurrentShip.CanUseWeaponBySpecialConditions(slotIndex))
		{
			OnShootPressedFailByOtherRestrictions(slotIndex);
			allRestrictionsResolved = false;
		}
		
		if (!BattleInstance.CurrentShip.CanUseWeaponByEnergy(slotIndex))
		{
			OnShootPressedFailByEnergy(slotIndex);
			allRestrictionsResolved = false;
		}

		if (!BattleInstance.CurrentShip.CanUseWeaponByCooldown(slotIndex))
		{
			OnShootPressedFailByCooldown(slotIndex);
			allRestrictionsResolved = false;
		}

		if (!allRestrictionsResolved) return;
		
		BattleInstance.CurrentShip.Shoot(slotIndex, angle, power);
	}

	#endregion

	#region DraggingShells

	const string Key = "ShellPos";
	/// <summary>
	/// Built once, when the class is first used, from the player name at that time. Its presence in
	/// PlayerPrefs marks that saved button positions exist.
	/// </summary>
	static string SavedPositionsExistIndicator = PlayerModel.CurrPlayerName + "_" + Key + 0.ToString() + "X";

	[SerializeField] GameObject _draggingShellsEnabledParent;
	bool _draggingShellsEnabled = false;
	/// <summary>
	/// The setter also shows or hides the edit-mode panel and turns dragging on or off for every
	/// button that supports it.
	/// </summary>
	public bool DraggingShellsEnabled
	{
		get { return _draggingShellsEnabled; }
		private set
		{
			_draggingShellsEnabled = value;
			if (_draggingShellsEnabledParent != null)
				_draggingShellsEnabledParent.SetActive(_draggingShellsEnabled);
			for (int i = 0; i < _shownSlots.Count; i++)
				if (_shownSlots[i].DraggableInterface != null)
					_shownSlots[i].DraggableInterface.DraggingEnabled = _draggingShellsEnabled;
		}
	}

	/// <summary>
	/// The UI table is turned off when saved positions exist, so its automatic layout does not
	/// override them. true loads the default layout and false loads the saved positions. Each
	/// button receives its own key suffix, ShellPos plus its index.
	/// </summary>
	void InitPositions(bool defaultOrSavedPositions)
	{
		DraggingShellsEnabled = false;

		bool savedPositionsExist = PlayerPrefs.HasKey(SavedPositionsExistIndicator);

		if (_weaponSlotsTable != null)
			_weaponSlotsTable.enabled = !savedPositionsExist;
		
		if (defaultOrSavedPositions == true)
			SetDefaultShellPositions();

		for (int i = 0; i < _shownSlots.Count; i++)
			if (_shownSlots[i].DraggableInterface != null)
				_shownSlots[i].DraggableInterface.Init(defaultOrSavedPositions, Key + i.ToString());
	}

	/// <summary>
	/// Deleting the marker before re-initialising enables the table again and lays the buttons out
	/// by default.
	/// </summary>
	void ResetPositions()
	{
		PlayerPrefs.DeleteKey(SavedPositionsExistIndicator);
		InitPositions(true);
	}

	public void OnDraggingShellsPressed()
	{
		if (!DraggingShellsEnabled)
		{
			// Entering edit mode needs confirmation in a popup. Leaving it needs none and does not
			// save.
			ConfirmationPopup.Show((bool confirmed) =>
			{
				if (confirmed == false)
					return;
				DraggingShellsEnabled = true;
			}, AstroLordsLocalization.getValue("ENABLE_EDIT_SHELLS_POS_MODE_CONFIRMATION"));
		}
		else
		{
			DraggingShellsEnabled = false;
		}
	}

	/// <summary>
	/// Only this path writes the positions. Cancel or disable reloads them instead.
	/// </summary>
	public void OnDraggingShellsConfirmed()
	{
		DraggingShellsEnabled = false;
		for (int i = 0; i < _shownSlots.Count; i++)
			if (_shownSlots[i].DraggableInterface != null)
				_shownSlots[i].DraggableInterface.SavePosition();
	}

	public void OnDraggingShellsCanceled()
	{
		InitPositions(false);
	}

	public void OnDraggingShellsReset()
	{
		ResetPositions();
	}

	UIRoot _root;
	/// <summary>
	/// Runs only in edit mode and pushes buttons apart and back inside the screen. The right edge
	/// is the screen width in UI units: 1920×1080 with activeHeight 720 gives 1280. The top edge
	/// keeps 100 units of margin. Each frame the total push is scaled by 50 × deltaTime. A wall
	/// push of 50 becomes 2500 units per second, while the neighbour push is a unit vector and
	/// becomes 50 per second.
	/// </summary>
	void UpdateDragging()
	{
		if (!DraggingShellsEnabled)
			return;

		if (_root == null)
			_root = GetComponentInParent<UIRoot>();

		const float wallRepulsiveForce = 50f;
		for (int i = 0; i < _shownSlots.Count; i++)
		{
			if (_shownSlots[i].DraggableInterface == null)
				continue;

			Vector3 repulsiveVector = Vector3.zero;

			#region walls repulsion
			if (_shownSlots[i].DraggableInterface.transform.localPosition.x < 0f)
				repulsiveVector.x += wallRepulsiveForce;
			if (_shownSlots[i].DraggableInterface.transform.localPosition.x > Screen.width * _root.activeHeight / Screen.height)
				repulsiveVector.x -= wallRepulsiveForce;
			if (_shownSlots[i].DraggableInterface.transform.localPosition.y < 0f)
				repulsiveVector.y += wallRepulsiveForce;
			if (_shownSlots[i].DraggableInterface.transform.localPosition.y > _root.activeHeight - 2 * wallRepulsiveForce)
				repulsiveVector.y -= wallRepulsiveForce;
			#endregion

			Vector3 partnerShellPos = Vector3.zero;
			// Only neighbours closer than this button's Size count. If none is that close, the
			// offset below is measured from the local origin.
			float shortestSqrDistance = _shownSlots[i].DraggableInterface.Size * _shownSlots[i].DraggableInterface.Size;

			for (int j = 0; j < _shownSlots.Count; j++)
			{
				if (j == i || _shownSlots[j].DraggableInterface == null)
					continue;

				float sqrDistance = Vector3.SqrMagnitude(_shownSlots[i].DraggableInterface.transform.localPosition - _shownSlots[j].DraggableInterface.transform.localPosition);
				if (shortestSqrDistance > sqrDistance)
				{
					shortestSqrDistance = sqrDistance;
					partnerShellPos = _shownSlots[j].DraggableInterface.transform.localPosition;
				}

			}

			Vector3 repulsiveVector0 = _shownSlots[i].DraggableInterface.transform.localPosition - partnerShellPos;
			repulsiveVector0.z = 0;
			if (Vector3.SqrMagnitude(repulsiveVector0) < _shownSlots[i].DraggableInterface.Size * _shownSlots[i].DraggableInterface.Size)
			{
				repulsiveVector0.Normalize();
				repulsiveVector += repulsiveVector0;
			}

			_shownSlots[i].DraggableInterface.transform.localPosition += repulsiveVector * wallRepulsiveForce * Time.deltaTime;
		}
	}
	#endregion

	[SerializeField] private Transform cursorScreenPos;
	[SerializeField] private Transform shipScreenPos;

	/// <summary>
	/// Flips the setting even when this view has no hotkey panel to show or hide.
	/// </summary>
	public void ToggleHotkeysShown()
	{
		GraphicsSettingBehaviour.HotkeysShown = !GraphicsSettingBehaviour.HotkeysShown;
		if (_hotkeys == null) return;
		
		_hotkeys.gameObject.SetActive(GraphicsSettingBehaviour.HotkeysShown);
	}
}
