/*
 * Spawns floating damage or heal numbers over a battle position, one for shield and one for hull,
 * colored by kind and sign. They drift and fade through the FloatingFadingNotification base.
 */
using UnityEngine;
using AstroLords.Battle;

public class DamageNotificationView : FloatingFadingNotification {
	[SerializeField]UILabel _label;

	static Color healHPColor = new Color(88f / 255, 1f, 0f);
	static Color healShieldColor = new Color(0f, 162f / 255, 0f);
	static Color damageShieldColor = new Color(0f, 180f / 255, 1f);
	static Color damageHPColor = Color.red;
	
	public static void Create(int damageShield, int damageHP, Vector3 pos) {
		Vector3 fortPos = pos;
		
		// Jitters the spawn point by up to 30 units on x and y, since each factor lies between
		// -0.5 and 0.5 before scaling by 60.
		fortPos += new Vector3(.5f - Random.value, .5f - Random.value, 0) * 60f;

		if (damageShield != 0) {
			Create(damageShield, fortPos, true);
			// A following hull label is placed 95 units above the shield label.
			fortPos += new Vector3(0.8f, 95f, 0f);
		}

		if (damageHP != 0)
			Create(damageHP, fortPos, false);

		// A hit with no damage still shows a single 0 label.
		if (damageShield == 0 && damageHP == 0)
			Create(0, fortPos, false);
	}
	
	private static void Create(int damage, Vector3 pos, bool shieldDamage) {
		// Shows the negated value: damage 25 reads "-25", a heal passed as -10 reads "+10", and 0
		// reads "0".
		string strDamage = (-damage).ToString();
		if (-damage > 0)
			strDamage = "+" + strDamage;
		
		var label = ClassUtils.Instantiate(BattleGUIView.Instance.DamageNotificationPrefab, false)
			as DamageNotificationView;
		label.gameObject.SetActive(true);
		label.transform.parent = BattleGUIView.Instance.WorldPositionedParent.transform;
		label.transform.localScale = Vector3.one;
		
		pos.z = 0;
		label.transform.position = BattleCameraController.Instance.camera.WorldToScreenPoint(pos);
		
		label._label.text = strDamage;
		// Positive values take damage colors; zero and negative values take heal colors.
		label._label.color = damage > 0 ?
			(shieldDamage ? damageShieldColor : damageHPColor) : 
			(shieldDamage ? healShieldColor : healHPColor);

		// Runs for 4 seconds, starting from and drifting by about (24, 54); each frame maps the
		// point to GUI space through TransformToLocalPos.
		label.MoveAndDestroy(pos, 4f, new Vector3(.08f, .18f, 0) * 300.1f, new Vector3(.08f, .18f, 0) * 300.1f);
	}

	#region FloatingFadingNotification overrides

	protected override void OnMovingAndDestroyingProgress(float progress) {
		_label.alpha = 1f - progress;
	}

	protected override Vector3 TransformToLocalPos(Vector3 pos) {
		return GuiPanelAutoPosition.TransformWorldPosToGUIPos(pos, -0.3f);
	}

	#endregion
}
