/*
 * Keeps an in-progress spy mission popup in step with its mission data. A cancel click cancels the
 * mission by id and closes the popup. An update showing that the mission is no longer in progress,
 * or that the server tick has reached its next update date, clears the view and closes the popup.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Navigation;
using AstroLords.Domain.Windows;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.UI.Missions
{
	public sealed class SendSpiesInProgressObserver: BaseRecursiveDataTypeObserverBehaviour<MissionInfo>
	{
		public SendSpiesInProgressObserver()
		{
		}

		public void onCancelMissionClick(MissionInfo data)
		{
			PlayerModel.CurrPlayer.Missions.cancelMission(data.id);

			PopUpController.Instance.closePopup();
		}

		protected override void DataHasChanged(string key, MissionInfo data)
		{
			if (data == null)
			{
				return;
			}

			if (data.resultStatus != MissionResultStatus.IN_PROGRESS || AppUtils.serverTick >= data.nextUpdateDate)
			{
				base.DataHasChanged(key, null);
				PopUpController.Instance.closePopup();
				return;
			}
			SetValueToListener(data, gameObject);
			base.DataHasChanged(key, data);
		}
	}
}
