/*
 * Sends hangar equip requests to the server for one lord: LoadShells sets the "weapons" flag and
 * LoadMinibots sets the "minibots" flag. Both build a HangarEquipAction command carrying the lord
 * id and a single true flag. They send it with two response delegates: the empty
 * HideTimerOnResponse first, then the caller's callback.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

namespace AstroLords.Hangar
{
	public class AutoloadController : UnityEngine.MonoBehaviour
	{
		public static void LoadShells(long lordId, NetworkCommands.SendToServerResponseDelegate onResponse)
		{
			CommandData commandData = new CommandData(Astrolords.Datatypes.ServerCommand.HangarEquipAction);
			commandData.SetLong("lordId", lordId);
			// The server request has no shell list, only this flag, so the server side chooses
			// what to load.
			commandData.SetBool("weapons", true);
			NetworkCommandsProcessor.SendToServer(commandData, new NetworkCommands.SendToServerResponseDelegate[]
			{
				new NetworkCommands.SendToServerResponseDelegate(AutoloadController.HideTimerOnResponse),
				onResponse
			});
		}
		public static void LoadMinibots(long lordId, NetworkCommands.SendToServerResponseDelegate onResponse)
		{
			CommandData commandData = new CommandData(Astrolords.Datatypes.ServerCommand.HangarEquipAction);
			commandData.SetLong("lordId", lordId);
			commandData.SetBool("minibots", true);
			NetworkCommandsProcessor.SendToServer(commandData, new NetworkCommands.SendToServerResponseDelegate[]
			{
				new NetworkCommands.SendToServerResponseDelegate(AutoloadController.HideTimerOnResponse),
				onResponse
			});
		}
		/// <summary>
		/// Takes no action; it is passed as the first response delegate on both requests this class
		/// sends.
		/// </summary>
		private static void HideTimerOnResponse(CommandData responseData, CommandData requestData)
		{
		}
	}
}
