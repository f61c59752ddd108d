/*
 * Draws the predicted path of a shell with a line renderer while the player aims. OnEnable
 * registers the component as the static Instance. Half a second later it gets the renderer from
 * the battle resource container and sizes the sample buffers; until then Show returns early. Each
 * frame Update checks the aiming state held by ShipControllingGUI. It either calls Show, which
 * samples a ballistic or straight path at fixed time steps and passes the points to the renderer,
 * or it hides the line.
 */
using UnityEngine;
using System;
using Battle;

public class ShellTrajectoryPreview : MonoBehaviour
{
	/// <summary>
	/// Preview length, in the same time units as the elapsed times passed to the trajectory math.
	/// </summary>
	[SerializeField]
	int TimeHorizon = 6000;

	[SerializeField]
	int TimeEps = 200;

	LineRenderer _renderer;

	int _vertexCount;

	Vector2[] _positions;

	long[] _elapsedTimes;

	/// <summary>
	/// Static, and Show compares it against a fresh count to notice changes to TimeHorizon or
	/// TimeEps.
	/// </summary>
	static int PositionsCount;

	public static ShellTrajectoryPreview Instance { get; private set; }

	public void OnEnable()
	{
		Instance = this;

		// If no resource container exists when the delay ends, the renderer stays null and every
		// Show returns before drawing.
		MonoBehaviourInstance.ExecuteAfterDelay(0.5f, () =>
		                                        {
			if (_renderer == null && BattleResourceContainer.Instance != null)
				_renderer = BattleResourceContainer.Instance.CreateShellTrajectoryPreview();

			if (_renderer == null)
				return;

			Reset(CalcPositionsCount());
		});
	}

	void OnDisable()
	{
		Instance = null;
	}

	void Reset(int positionsCount)
	{
		PositionsCount = positionsCount;
		_positions = new Vector2[PositionsCount];
		_elapsedTimes = new long[PositionsCount];

		for (int i = 0; i < PositionsCount; i++)
		{
			// Sample times are evenly spaced from zero; with the defaults they are 0, 200, …,
			// 5800, which is 30 points.
			_elapsedTimes[i] = TimeEps * i;
		}

		_renderer.SetVertexCount(PositionsCount);

	}

	int CalcPositionsCount()
	{
		// Integer division drops any remainder, so 6100 / 200 also gives 30; a TimeEps of zero
		// throws DivideByZeroException.
		return TimeHorizon / TimeEps;
	}

	static void Show(int power, int angle, int slotInd)
	{
		if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null || BattleInstance.Instance.shipManager.CurrentShip == null)
			return;

		Battle.ShipBase ownerShip = BattleInstance.Instance.shipManager.CurrentShip;
		Battle.Weapons.Weapon weapon = ownerShip.WeaponManager[slotInd];
		if (weapon == null)
			return;

		Vector2 shipPos = ownerShip.Position;

		Battle.Weapons.ShellConfig.ShootTrajectorySettingsType trajectoryType =
			Battle.Weapons.ShellConfig.GetTrajectorySettingsType(weapon.Type);

		// Other trajectory types return here without hiding, so any line already drawn stays as it
		// was.
		if (trajectoryType != Battle.Weapons.ShellConfig.ShootTrajectorySettingsType.Ballistic &&
			trajectoryType != Battle.Weapons.ShellConfig.ShootTrajectorySettingsType.Straight)
		{
			return;
		}

		if (Instance._renderer == null)
			return;

		int newPositionsCount = Instance.CalcPositionsCount();

		// Recounting on every call lets inspector edits to the horizon or step take effect at
		// runtime.
		if (newPositionsCount != PositionsCount)
			Instance.Reset(newPositionsCount);

		PositionsCount = newPositionsCount;

		if (trajectoryType == Battle.Weapons.ShellConfig.ShootTrajectorySettingsType.Ballistic)
		{
			// The trajectory math writes into Instance._positions, which the loop below copies
			// into the renderer.
			Battle.TrajectoryMath.BallisticTrajectory.GetPositions(Instance._elapsedTimes, shipPos, angle, power, weapon, Instance._positions);
		} else
		{
			Battle.TrajectoryMath.LinearTrajectory.GetPositions(Instance._elapsedTimes, shipPos, angle, power, weapon, Instance._positions);
		}

		for (int i = 0; i < Instance._elapsedTimes.Length; i++)
		{
			Instance._renderer.SetPosition(i, Instance._positions[i]);
		}

		if (!Instance._renderer.gameObject.activeSelf)
		{
			Instance._renderer.gameObject.SetActive(true);
		}

		if (AstroLords.Battle.BattleCameraController.Instance != null && AstroLords.Battle.BattleCameraController.Instance.BattleSceneCamera != null)
		{
			// Line width follows camera distance; a camera at z = -500 gives a width of 5.
			float ratio = -0.01f;
			float width = ratio * AstroLords.Battle.BattleCameraController.Instance.BattleSceneCamera.transform.position.z;
			Instance._renderer.SetWidth(width, width);
		}
	}

	public static void Hide()
	{
		if (Instance != null && Instance._renderer != null && Instance._renderer.gameObject != null && Instance._renderer.gameObject.activeSelf)
		{
			Instance._renderer.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.ShowTrajectories)
			return;

		if (BattleInstance.Instance == null || ShipControllingGUI.InstanceWithWeaponSlots == null)
			return;

		// The preview shows only with a weapon selected, positive power, targeting on and the
		// cursor off the interface; in every other case the line is hidden.
		if (ShipControllingGUI.SelectedWeapon != null && ShipControllingGUI.SelectedPower > 0 && ShipControllingGUI.IsTargeting && ! InertialCameraManager.IsCursorOverInterfaces())
		{
			Battle.ShipBase selfShip = BattleInstance.Instance.shipManager.CurrentShip;
			Show(ShipControllingGUI.SelectedPower, ShipControllingGUI.SelectedAngle, ShipControllingGUI.SelectedSlotIndex);
		}
		else
		{
			Hide();
		}
	}
}
