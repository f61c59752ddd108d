/*
 * Routes app-wide notifications. A lazily fetched singleton, after init, turns data binding errors
 * into server-error alerts. On the first level load after enabling, it attaches a
 * PirateRaidController, whose handlers check isAccessOnReceiveNotifications. Disabling detaches
 * the error handler and clears both the cached instance and the loaded flag, so a later level load
 * runs that setup again.
 */
using Astrolords.Datatypes;
using AstroLords.Player;
using AstroLords.ServersAssignment;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.Battle;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Items;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Tutorial;
using AstroLords.Cards;
using Assets.Scripts.AstroLords.Missions;
using Assets.Scripts.AstroLords.UI.InventoryUI;
using AstroLords.Domain.Shields;

namespace AstroLords.UI
{
	public class UINotificationController : BaseSceneController {
		private static UINotificationController _instance		= null;
		public static UINotificationController instance {
			get {
				if( null == _instance )
					_instance = AppFacade.getMonoSingleton<UINotificationController> ();
				return _instance;
			}
		}
		
		public void init()
		{
			// When checkOnMonoSingleton rejects this object, no error handler is attached.
			if (!AppFacade.checkOnMonoSingleton(this))
				return;
			DataBindingController.OnError += onDataBindingError;
		}
		
		protected override void Start(){}
		
		public override void OnDisable()
		{
			DataBindingController.OnError -= onDataBindingError;
			_inited = false;
			_instance = null;
			base.OnDisable();
		}
		
		private bool _inited = false;
		/// <summary>
		/// This is false on the login scene or while a battle is entered, and notification handlers
		/// then return without showing anything.
		/// </summary>
		public bool isAccessOnReceiveNotifications { get { return Scene.CurrentScene != "login" && !BattleClient.BattleEntered; } }
		
		void OnLevelWasLoaded(int level)
		{
			if (_inited)
				return;
			_inited = true;
			this.InitInternalController<PirateRaidController>();
		}
		
		private void onDataBindingError(ObserverException exception)
		{
			PopUpController.Instance.showAlertWithServerErrorMessage(exception.ToString());
		}
	}// class
}
