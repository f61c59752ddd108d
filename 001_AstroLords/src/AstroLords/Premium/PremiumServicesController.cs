/*
 * Client-side controller for premium services. It sends activate, prolong, remove, suspend,
 * auto-prolong, spies, pilots and promocode requests to the server, and changes the shared base
 * model only after a response without error. Response handlers read ids and values back from the
 * request data rather than from the response. Deuterium is checked before activate and prolong and
 * subtracted locally when they succeed. Update expires durable services on the client, and the
 * observer path tracks pilot counts per base so it can ask the server for a sync when an
 * auto-exploration threshold is reached.
 */
using System.Collections.Generic;

using UnityEngine;
using AstroLords.Views;
using AstroLords.Observers;
using AstroLords.Datatypes;
using AstroLords.Player;
using AstroLords.Base;
using AstroLords.Premium.Controller;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Observer;
using AstroLords.Shared;
using Astrolords.Datatypes;
using AstroLords.Domain.Premium;
using AstroLords.Premium;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Labels;
using Assets.Scripts.AstroLords.Labels;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Content;
using Assets.Scripts.Content;
using System;

namespace AstroLords.Premium {
	/// <summary>
	/// Premium services controller.
	/// </summary>
	public class PremiumServicesController: IObserver {
		/// <summary>
		/// Created on first access of Instance and reused after that.
		/// </summary>
		private static PremiumServicesController _instance = null;

		/// <summary>
		/// Last seen pilot and spy counts per base id. They are filled by
		/// InitAutoExplorationEspionageObserver, which must run before resource notifications
		/// arrive, and each check rewrites them.
		/// </summary>
		private Dictionary<long, int>/*<BaseId, PilotsCount>*/ _prevUpdatePilots;
		private Dictionary<long, int>/*<BaseId, SpiesCount>*/ _prevUpdateSpies;

		/// <summary>
		/// Only single-resource notifications are handled, and they are routed to the pilot
		/// threshold check.
		/// </summary>
		void IObserver.UpdateData(IObservable data) {
			if (!(data is OneResourceObservable)) {
				return;
			}
			OneResourceObservable observable = (data as OneResourceObservable);
			SendSyncForAutoExplorationNotification(observable);
		}

		public static PremiumServicesController Instance {
			get {
				if (_instance == null) {
					_instance = new PremiumServicesController();
				}
				return _instance;
			}
		}

		private static IPremiumServiceModelControllable Model {
			get { return BaseModel.PremiumServices; }
		}

		public void LoadBasesData() {
			SyncCommand.Send(null);
		}

		private PremiumServicesConfig.PremiumServiceConfig GetConfig(int id) {
			return PremiumServicesConfig.Instance.Configs[Model.GetService(id).Name];
		}

		private PremiumServicesConfig.PremiumServiceConfig GetConfig(string name) {
			return PremiumServicesConfig.Instance.Configs[name];
		}

		private int GetActivatePrice (string name, string intervalName) {
			var config = GetConfig (name);
			// A null or empty interval means the flat price; otherwise the price for that interval
			// is used.
			return string.IsNullOrEmpty(intervalName) ? config.Price : config.GetPricePerInterval(intervalName);
		}

		private int GetActivatePrice (int id, string intervalName) {
			return GetActivatePrice( Model.GetService(id).Name, intervalName);
		}

		/// <summary>
		/// Shows the not-enough-deuterium alert and returns false when the player's balance is
		/// below the price.
		/// </summary>
		private bool CheckDeuterium (string name, string intervalName) {
			var price = GetActivatePrice (name, intervalName);
			var deuteriumPlayer = PlayerModel.CurrPlayer.EntitiesCount (EntityType.Deuterium);
			if (deuteriumPlayer >= price) {
				return true;
			} else {
				PopUpController.Instance.showAlertWithMessageKey (AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
				return false;
			}
		}

		public void ChangeAutoProlongState(int id, bool autoprolong) {
			CommandData requestData = new CommandData(ServerCommand.ChangePremiumServiceAutoprolongState);
			requestData.SetInt("id", id);
			requestData.SetString("name", Model.GetService (id).Name);
			requestData.SetBool("autoprolong", autoprolong);
			NetworkCommandsProcessor.SendToServer(requestData, OnChangeAutoProlongStateResponse);
		}

		/// <summary>
		/// The model is changed only here, after success, using the id and flag taken from the
		/// original request.
		/// </summary>
		public void OnChangeAutoProlongStateResponse(CommandData responseData, CommandData requestData) {
			if (NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			int id = requestData.GetInt("id");
			bool autoprolong = requestData.GetBool("autoprolong");
			Model.SetAutoProlong(id, autoprolong);
		}



		/// <summary>
		/// Called when premium service time has ended. The handling of this command is only for durable premium service.
		/// </summary>
		/// <param name='id'>
		/// Identifier of premium service.
		/// </param>
		public void OnPremiumServiceTimeDrained(int id) {
			// Three outcomes: a subscription is suspended rather than removed, an auto-prolonging
			// service is renewed on the client, and anything else is dropped from the model.
			var service = Model.GetService(id);
			if (!(service is DurablePremiumService)) {
				return;
			}
			var durablePremiumService = service as DurablePremiumService;
			if (durablePremiumService.Name == PremiumServicesConfig.PremiumSubscriptionServiceName) {
				if (!durablePremiumService.IsSuspended) {
					Model.SetSuspended(durablePremiumService.Id, true);
				}
				return;
			}
			if (durablePremiumService.IsAutoProlong) {
				AutoProlongOnClient(id);
			} else {
				Model.RemoveService(id);
			}
		}

		/// <summary>
		/// Renews locally from the current server tick with the config's auto-prolong interval when
		/// the player's deuterium covers that interval's price; otherwise the service is removed.
		/// </summary>
		private void AutoProlongOnClient(int id) {
			var config = GetConfig(id);
			int cost = config.GetPricePerInterval(config.AutoProlongIntervalName);
			if (PlayerModel.CurrPlayer.EntitiesCount(EntityType.Deuterium) >= cost) {
				Model.Prolong(id, config.AutoProlongIntervalName, AppGlobalVariables.ServerTick);
			} else {
				Model.RemoveService(id);
			}
		}

		public void GetFromServer() {
			CommandData requestData = new CommandData(ServerCommand.GetPremiumServices);
			NetworkCommandsProcessor.SendToServer(requestData, OnGetFromServerResponse);
		}

		public void OnGetFromServerResponse(CommandData responseData, CommandData requestData) {
			if (NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			Deserialize(responseData, false);
		}

		/// <summary>
		/// Called by server when any premium service is activated/prolongated.
		/// </summary>
		public void OnCreatePremiumServiceNotificationReceived(CommandData data) {
			Deserialize(data, true);
		}

		public void Initialize(CommandData data) {
			Deserialize(data, false);
		}

		/// <summary>
		/// When append is true, services are added to the model; when false, the model is replaced
		/// and the subscription popup check runs.
		/// </summary>
		private void Deserialize(CommandData data, bool append) {
			var serviceDataArray = data.GetArray("premiumServices");
			if (append) {
				Model.AddServices(serviceDataArray);
			} else {
				Model.InitServices(serviceDataArray);
			}
			if (!append) {
				ShowBuySubscriptionPopupIfNeeded();
			}
		}

		/// <summary>
		/// Activate the specified premium service.
		/// </summary>
		/// <param name='name'>
		/// Premium service name.
		/// </param>
		public bool Activate(string name, string intervalName=null, long baseId=-1, long lordId=-1, int spies=-1, int pilots=-1, bool autoprolong=false, NetworkCommands.SendToServerResponseDelegate onResponse=null) {
			// Returns false only when the deuterium check fails; true means the request was sent,
			// not that the server accepted it. Arguments left at -1 are omitted from the request.
			var canActivate = CheckDeuterium (name, intervalName);
			if (!canActivate) {
				return false;
			}

			CommandData requestData = new CommandData(ServerCommand.ActivatePremiumService);
			requestData.SetString("name", name);
			requestData.SetString("intervalName", intervalName);
			if(baseId != -1) {
				requestData.SetLong("baseId", baseId);
			}
			if(lordId != -1) {
				requestData.SetLong("lordId", lordId);
			}
			if(spies != -1) {
				requestData.SetInt("spies", spies);
			}
			if(pilots != -1) {
				requestData.SetInt("pilots", pilots);
			}
			requestData.SetBool("autoprolong", autoprolong);

			NetworkCommandsProcessor.SendToServer(requestData, OnActivateResponse, onResponse);
			return true;
		}

		private void OnActivateResponse(CommandData responseData, CommandData requestData) {
			if (NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			var serviceData = responseData.GetCommandData ("premiumService");
			// Read back from the request so the charge matches what was asked for; a missing
			// interval charges the flat price.
			string intervalName = null;
			if (requestData.ContainsKey ("intervalName")) {
				intervalName = requestData.GetString ("intervalName");
			}
			var premiumService = Model.AddService(serviceData);
			// Priced after the service has been added, because the lookup by id needs it in the
			// model.
			int price = GetActivatePrice (premiumService.Id, intervalName);
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, price);
		}

		public bool Prolong(int id, string intervalName, NetworkCommands.SendToServerResponseDelegate onResponse=null) {
			var service = Model.GetService(id);
			var canProlong = CheckDeuterium (service.Name, intervalName);
			if (!canProlong) {
				return false;
			}

			CommandData requestData = new CommandData(ServerCommand.ProlongPremiumService);
			requestData.SetInt("id", id);
			requestData.SetString("intervalName", intervalName);
			requestData.SetString("name", service.Name);
			NetworkCommandsProcessor.SendToServer(requestData, OnProlongResponse, onResponse);
			return true;
		}

		private void OnProlongResponse(CommandData responseData, CommandData requestData) {
			if (NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			int id = requestData.GetInt("id");
			string intervalName = requestData.GetString("intervalName");
			// The server time from the response is the base for the new end time, unlike the
			// client-side renewal, which uses the local server tick.
			long servt = responseData.GetLong("servt");
			Model.Prolong(id, intervalName, servt);
			var config = GetConfig(id);
			int cost = config.GetPricePerInterval(intervalName);
			PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, cost);
			// A successful prolong of a suspended subscription also lifts the suspension.
			if (Model.GetService(id) is DurablePremiumService) {
				var durablePremiumService = Model.GetService(id) as DurablePremiumService;
				if (durablePremiumService.Name == PremiumServicesConfig.PremiumSubscriptionServiceName && durablePremiumService.IsSuspended) {
					Model.SetSuspended(id, false);
				}
			}
		}

		/// <summary>
		/// Sets the spies for automatic espionage.
		/// </summary>
		/// <param name='spies'>
		/// Spies.
		/// </param>
		public void SetSpies(int id, int spies) {
			var service = Model.GetService(id);
			CommandData requestData = new CommandData(ServerCommand.PremiumAutoEspionageSpiesChange);
			requestData.SetInt("id", id);
			requestData.SetString("name", service.Name);
			requestData.SetInt("spies", spies);
			NetworkCommandsProcessor.SendToServer(requestData, OnSetSpiesResponse);
		}

		private void OnSetSpiesResponse(CommandData responseData, CommandData requestData) {
			if(NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			int id = requestData.GetInt("id");
			int spies = requestData.GetInt("spies");
			Model.SetSpies(id, spies);
		}

		/// <summary>
		/// Sets the pilots for automatic exploration.
		/// </summary>
		/// <param name='pilots'>
		/// Pilots.
		/// </param>
		public void SetPilots(int id, int pilots) {
			var service = Model.GetService(id);
			CommandData requestData = new CommandData(ServerCommand.PremiumAutoExplorationPilotsChange);
			requestData.SetInt("id", id);
			requestData.SetString("name", service.Name);
			requestData.SetInt("pilots", pilots);
			NetworkCommandsProcessor.SendToServer(requestData, OnSetPilotsResponse);
		}

		private void OnSetPilotsResponse(CommandData responseData, CommandData requestData) {
			if(NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			int id = requestData.GetInt("id");
			int pilots = requestData.GetInt("pilots");
			Model.SetPilots(id, pilots);
		}

		public void ChangeSuspendState(int id, bool suspend, System.Action<bool> onResponse = null) {
			CommandData requestData = new CommandData(ServerCommand.ChangePremiumServiceSuspendState);
			requestData.SetInt("id", id);
			requestData.SetBool("suspend", suspend);
			requestData.SetString("name", Model.GetService(id).Name);
			// Two callbacks: the handler updates the model on success, and the lambda reports the
			// success flag to the caller, if one was given.
			NetworkCommandsProcessor.SendToServer(requestData,
			                                      OnChangeSuspendStateResponse,
			                                      (CommandData responseData, CommandData requestData1) => {
				if (onResponse != null) {
					onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
				}
			});
		}
		
		private void OnChangeSuspendStateResponse(CommandData responseData, CommandData requestData) {
			if(NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			int id = requestData.GetInt("id");
			bool suspend = requestData.GetBool ("suspend");
			Model.SetSuspended(id, suspend);
		}

		public void Remove(long id) {
			CommandData requestData = new CommandData(ServerCommand.RemovePremiumService);
			requestData.SetLong("id", id);
			requestData.SetString("name", Model.GetService(id).Name);
			NetworkCommandsProcessor.SendToServer(requestData, OnRemoveResponse);
		}

		private void OnRemoveResponse(CommandData responseData, CommandData requestData) {
			if(NetworkCommandsProcessor.ShowErrorIfExists(responseData)) {
				return;
			}
			int id = requestData.GetInt("id");
			Model.RemoveService(id);
		}
		/// <summary>
		/// Handles at most one expired service per call, in priority order: the premium account,
		/// then an unsuspended subscription, then the first expired durable service found. Skipped
		/// while debug switch 21 is on.
		/// </summary>
		public void Update() {
			if (DebugPanel.GetSwitchEnabled(21)) {
				return;
			}
			DurablePremiumService expiredService = null;
			DurablePremiumService premiumAccountService = BaseModel.PremiumServices.GetPremiumAccountService();
			if (premiumAccountService != null && premiumAccountService.Expired) {
				expiredService = premiumAccountService;
			} else {
				DurablePremiumService premiumSubscriptionService = BaseModel.PremiumServices.GetPremiumSubscriptionService();
				if (premiumSubscriptionService != null && premiumSubscriptionService.Expired && !premiumSubscriptionService.IsSuspended) {
					expiredService = premiumSubscriptionService;
				} else {
					foreach (var service in BaseModel.PremiumServices.Services.Values) {
						if (!(service is DurablePremiumService)) {
							continue;
						}
						var durableService = service as DurablePremiumService;
						if (durableService.Expired) {
							expiredService = durableService;
							break;
						}
					}
				}
			}
			if (expiredService == null) {
				return;
			}
			OnPremiumServiceTimeDrained (expiredService.Id);

		}


		#region Promocodes
		public void ApplyPromocode(string code) {
			CommandData requestData = new CommandData(ServerCommand.PromocodeActivate);
			// Surrounding whitespace is trimmed before sending.
			requestData.SetString("code", code.Trim());
			NetworkCommandsProcessor.SendToServer(requestData, OnPromocodeActivateResponse);
		}

		private void OnPromocodeActivateResponse(CommandData responseData, CommandData requestData) {
			// A non-empty error code is used directly as the alert's message key.
			string errorCode = NetworkCommandsProcessor.GetError(responseData);
			if (!string.IsNullOrEmpty(errorCode)) {
				PopUpController.Instance.showAlertWithMessageKey(errorCode);
				return;
			}
			PopUpController.Instance.showAlertWithMessageKey("PREMIUM_PROMOCODE_ACTIVATED");
		}
		#endregion


		/// <summary>
		/// Shows the popup only on servers with subscriptions and outside the promo period. It
		/// appears when the subscription exists but has expired, or when there is none and the
		/// quest is unfinished. With no subscription and a finished quest, nothing is shown.
		/// </summary>
		public void ShowBuySubscriptionPopupIfNeeded() {
			if (!PremiumServicesConfig.ServerWithSubscription) {
				return;
			}
			DurablePremiumService premiumSubscriptionService = BaseModel.PremiumServices.GetPremiumSubscriptionService();
			if (BaseModel.PremiumServices.IsPromoPeriod) {
				return;
			}
			if (premiumSubscriptionService != null || !BuySubscriptionPopup.BuySubscriptionQuest.IsFinished) {
				if (premiumSubscriptionService != null && !premiumSubscriptionService.Expired) {
					return;
				}
				// Deferred until the popup system is ready, since this can run while data is first
				// loaded.
				GameController.Instance.WaitForPopupsInitedAndCall(() => {
					PopUpController.Instance.showPopUp("Premium/BuySubscriptionPopup");
				});
			}
		}

		public void InitAutoExplorationEspionageObserver() {
			// Takes a fresh snapshot of pilot and spy counts for every base the player has.
			_prevUpdatePilots = new Dictionary<long, int>();
			_prevUpdateSpies = new Dictionary<long, int>();
			foreach (IReadonlyBaseModel baseModel in PlayerModel.CurrPlayer.Bases) {
				_prevUpdatePilots.Add(baseModel.Id, baseModel.EntitiesCountOnBase(EntityType.Pilot));
				_prevUpdateSpies.Add(baseModel.Id, baseModel.EntitiesCountOnBase(EntityType.Spy));
			}
		}
		
		private void SendSyncForAutoExplorationNotification(OneResourceObservable resourceObservable) {
			if(resourceObservable.Type != EntityType.Pilot) {
				return;
			}
			var service = (AutoexplorationModel)BaseModel.PremiumServices.GetServiceForBase(PremiumServicesConfig.AutoExplorationServiceName, resourceObservable.BaseId);
			if(service == null || service.IsSuspended) {
				return;
			}
			int pilotsCountPrev;
			var pilotsCount = PlayerModel.CurrPlayer.GetBaseModel(resourceObservable.BaseId).EntitiesCountOnBase(EntityType.Pilot);
			// A base not seen before counts as having had zero pilots.
			if (_prevUpdatePilots.ContainsKey(resourceObservable.BaseId)) {
				pilotsCountPrev = _prevUpdatePilots[resourceObservable.BaseId];
			} else {
				pilotsCountPrev = 0;
			}
			_prevUpdatePilots[resourceObservable.BaseId] = pilotsCount;
			// Syncs only when the count crosses the service's pilot requirement: with a
			// requirement of 5, going from 3 to 6 sends, while going from 6 to 7 does not.
			if(pilotsCountPrev < service.Pilots && service.Pilots <= pilotsCount) {
				SyncCommand.SendAnticipateNotifications();
			}
		}
		
		/// <summary>
		/// Same threshold crossing as the pilot check, for spies and the auto-espionage service.
		/// </summary>
		private void SendSyncForAutoEspionageNotification(OneResourceObservable resourceObservable)	{
			if(resourceObservable.Type != EntityType.Spy) {
				return;
			}
			var service = (AutoespionageModel)BaseModel.PremiumServices.GetServiceForBase(PremiumServicesConfig.AutoEspionageServiceName, resourceObservable.BaseId);
			if(service == null || service.IsSuspended) {
				return;
			}
			int spiesCountPrev;
			var spiesCount = PlayerModel.CurrPlayer.GetBaseModel(resourceObservable.BaseId).EntitiesCountOnBase(EntityType.Spy);
			if (_prevUpdateSpies.ContainsKey(resourceObservable.BaseId)) {
				spiesCountPrev = _prevUpdateSpies[resourceObservable.BaseId];
			} else {
				spiesCountPrev = 0;
			}
			_prevUpdateSpies[resourceObservable.BaseId] = spiesCount;
			if(spiesCountPrev < service.Spies && service.Spies <= spiesCount) {
				SyncCommand.SendAnticipateNotifications();
			}
		}
	}
}
