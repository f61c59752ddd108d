/*
 * Every frame, turns on an alarm icon when a watched durable premium service is close to its end,
 * and shows the premium icon only while the alarm is off. Three sources are checked, two of them
 * switched on by inspector flags: the premium account or subscription, any durable service, and
 * the optional Service property.
 */
using Assets.Scripts.Base.Logic;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Premium;

public class PremiumServiceExpirationAlarmView : MonoBehaviour
{
	[SerializeField]
	private bool _alarmOnPremiumServiceOrSubscription;
	[SerializeField]
	private bool _alarmOnAnyLocalDurablePremiumService;
	[SerializeField]
	private GameObject _alarmIcon;
	[SerializeField]
	private GameObject _premiumIcon;

	public DurablePremiumService Service { get; set; }

	void Start()
	{
	}

	void Update()
	{
		_alarmIcon.SetActive(
			_alarmOnPremiumServiceOrSubscription && IsPremiumServiceOrSubscriptionExpiring ||
			_alarmOnAnyLocalDurablePremiumService && IsAnyLocalPremiumServiceExpiring ||
			IsServiceExpiring(Service));
		if (_premiumIcon != null)
		{
			_premiumIcon.SetActive(!_alarmIcon.activeSelf);
		}
	}

	bool IsPremiumServiceOrSubscriptionExpiring
	{
		get
		{
			if (BaseModel.PremiumServices == null)
				return false;

			if (BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService() == null)
				return false;
			// A service counts as expiring once its remaining time is at most AlarmAt; e.g. an
			// EndTime of 10000, a ServerTick of 9000 and an AlarmAt of 2000 give 1000, which
			// raises the alarm, and services already past their end also count.
			if (BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService().EndTime - AppGlobalVariables.ServerTick <= PremiumServicesConfig.Instance.AlarmAt)
			{
				return true;
			}
			return false;
		}
	}

	bool IsAnyLocalPremiumServiceExpiring
	{
		get
		{
			if (BaseModel.PremiumServices == null)
				return false;

			// Stops at the first durable service within the threshold; services that are not
			// durable are skipped.
			foreach (PremiumService service in BaseModel.PremiumServices.Services.Values)
			{
				var localService = service as DurablePremiumService;
				if (localService != null &&
				    localService.EndTime - AppGlobalVariables.ServerTick <=
				    PremiumServicesConfig.Instance.AlarmAt)
				{
					return true;
				}
			}
			return false;
		}
	}

	bool IsServiceExpiring(DurablePremiumService durableService)
	{
		// A null Service never raises the alarm.
		if (durableService != null &&
			durableService.EndTime - AppGlobalVariables.ServerTick <=
			PremiumServicesConfig.Instance.AlarmAt)
		{
			return true;
		}
		return false;
	}
}
