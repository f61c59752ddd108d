/*
 * Tutorial step that completes when the current battle ship sends a shot of ShellType. Its finger
 * target is looked up live: the ship's weapon for that shell gives a slot index, and the slot
 * index gives a battle GUI button. The step counts as accessible only while a battle exists, the
 * current ship is alive and that weapon is usable. It listens for sent shots only between tutorial
 * start and end.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
	public class TutorialWaitForShootingStep : TutorialStepWithFinger 
	{
		public EntityType ShellType;
		
		/// <summary>
		/// Static and shared by all instances. Every constructor call and every GUI edit overwrites
		/// it, so it holds the most recent shell name.
		/// </summary>
		static private string shellString;
		
		public TutorialWaitForShootingStep(
			string name, bool isMilestone, bool isOptional, bool isFacultative, string onCurrentTipKey, Quests.Advisors onCurrentTipAdvisor,
			Vector2 dragVector, int draggedControlId, string draggedControlName, EntityType shellType,
			float duration, 
			HighlightSettings highlightSettings)
			:
			base(name, isMilestone, isOptional, isFacultative, highlightSettings, onCurrentTipKey, onCurrentTipAdvisor,
				dragVector, draggedControlId, draggedControlName,
				duration)
		{
			ShellType = shellType;
			shellString = Entity.EntityTypeToName(ShellType);
		}
		
		//SHOOTING HAS HIGHlIGHT ALWAYS
		public override int DraggedControlId 
		{ 
			// Ignores any stored id and resolves it on each read. The value is -1 when there is no
			// live ship, no weapon for the shell, or no GUI button for that slot.
			get 
			{ 
				TutorialButtonControl buttonControl = GetButtonControl();
				if (buttonControl == null)
				{
					return -1;
				}
				return buttonControl.Id;
			}
		}
		
		//SHOOTING HAS HIGHlIGHT ALWAYS		
		public override string DraggedControlName 
		{ 
			get
			{
				// The shell's entity name, so the name always follows ShellType.
				return Entity.EntityTypeToName(ShellType);
			}
		}
		
		public override TutorialStep Clone()
		{
			// The copy keeps the name and duration, but its shell is EntityType.Move and its
			// finger values are defaults, not this step's.
			return new TutorialWaitForShootingStep(
				Name, false, false, false, string.Empty, Quests.Advisors.ALL, Vector2.zero, -1, string.Empty, EntityType.Move,
				Duration, new HighlightSettings());
		}
		
		public override string DefaultDebugName 
		{ get { 
			return string.Format("Wait for shooting {0}", Entity.EntityTypeToName(ShellType)); 
		} }
	
	
		public override bool IsAccessible { 
			get {
				var weapon = GetWeapon();
				if (weapon == null)
				{
					return false;
				}
				if (CurrShip == null)
				{
					return false;
				}
				return CurrShip.CanUseWeapon(weapon.SlotIndex);
			}
		}
		
		private global::Battle.ShipBase CurrShip
		{
			get
			{
				// A current ship with zero or negative HP counts as no ship.
				if (global::Battle.BattleInstance.Instance == null ||
					global::Battle.BattleInstance.Instance.shipManager == null ||
					global::Battle.BattleInstance.Instance.shipManager.CurrentShip == null ||
					global::Battle.BattleInstance.Instance.shipManager.CurrentShip.CurrHP <= 0)
				{
					return null; 
				} 
				return global::Battle.BattleInstance.Instance.shipManager.CurrentShip;
			}
		}
		
		private global::Battle.Weapons.Weapon GetWeapon()
		{
			if (CurrShip == null)
			{
				return null;
			}
			global::Battle.Weapons.Weapon weapon = 
				global::Battle.BattleInstance.Instance.shipManager.CurrentShip.WeaponManager.GetWeapon(ShellType); 
			return weapon;
		}
		
		private TutorialButtonControl GetButtonControl()
		{
			global::Battle.Weapons.Weapon weapon = GetWeapon();
			if (weapon == null)
			{
				return null;
			}
			int weaponNumber = weapon.SlotIndex;
			Transform controlTransform = ShipControllingGUI.GetTutorialButton(weaponNumber);
			if (controlTransform == null)
			{
				return null;
			}
			TutorialButtonControl buttonControl = controlTransform.GetComponent<TutorialButtonControl>();
			return buttonControl;
		}
		
		public override void OnEditingGUI()
		{
			base.OnEditingGUI();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Shell");
			// ShellType changes only when the typed text names a type other than None, so partial
			// input keeps the previous shell.
			shellString = GUILayout.TextField(shellString);
			if (Entity.NameToEntityType(shellString) != EntityType.None)
			{
				ShellType = Entity.NameToEntityType(shellString);
			}
			GUILayout.EndHorizontal();
		}
		
		public override void OnTutorialStart()
		{
			base.OnTutorialStart();
			global::Battle.ShipBase.OnShipShootSent += OnShipShoot;
		}

		public override void OnTutorialEnd()
		{
			base.OnTutorialEnd();
			global::Battle.ShipBase.OnShipShootSent -= OnShipShoot;
		}

		private void OnShipShoot(EntityType shell)
		{
			if (shell != ShellType)
			{
				return;
			}
			// Stops repeated shots from completing, and calling OnCompleted, a step that is
			// already current and completed.
			if (TutorialController.PlayedChapter.IsCompleted(this))
			{
				return;
			}
			TutorialController.PlayedChapter.OnStepCompleted(this);
		}
	}

}
