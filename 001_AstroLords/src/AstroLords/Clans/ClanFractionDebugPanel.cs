/*
 * Draws an immediate-mode Unity GUI panel for trying out clan and fraction commands by hand. Each
 * button click sends one request through ClanController, FractionController or SyncCommand, with
 * no response callback.
 */
using UnityEngine;
using AstroLords.Fractions;


namespace AstroLords.Clans
{
	public static class ClanFractionDebugPanel
	{
		/// <summary>
		/// The static fields keep the typed text between OnGUI calls; immediate-mode text fields
		/// return the edited value each frame, so it has to be stored back.
		/// </summary>
		static string _clanName = string.Empty;
		static string _playerName = string.Empty;
		static string _skillName = string.Empty;
		static int _skillLevel = 1;
		static string _fractionName = string.Empty;

		public static void OnGUI()
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("Clan name");
			_clanName = GUILayout.TextField(_clanName);
			GUILayout.Label("Player name");
			_playerName = GUILayout.TextField(_playerName);
			GUILayout.EndHorizontal();

			GUILayout.BeginVertical();
			// GUILayout.Button returns true only on the frame of the click, so each press sends
			// exactly one request.
			if (GUILayout.Button("Create Clan"))
			{
				ClanController.SendCreate(_clanName);
			}
			if (GUILayout.Button("Remove Clan"))
			{
				ClanController.SendDismissClan();
			}

			if (GUILayout.Button("Rename Clan"))
			{
				ClanController.SendRename(_clanName);
			}

			if (GUILayout.Button("Invite"))
			{
				ClanController.SendInvite(_playerName);
			}

			if (GUILayout.Button("Invite accept"))
			{
				ClanController.SendInviteAccept(_clanName);
			}

			if (GUILayout.Button("Invite reject"))
			{
				ClanController.SendInviteReject(_clanName);
			}

			if (GUILayout.Button("Invite withdraw"))
			{
				ClanController.SendInviteWithdraw(_playerName);
			}

			if (GUILayout.Button("Kick player"))
			{
				ClanController.SendKick(_playerName);
			}

			if (GUILayout.Button("Leave clan"))
			{
				ClanController.SendLeave();
			}

			// Asks the server for a full clan snapshot, which ClanController.UpdateClan applies.
			if (GUILayout.Button("update clan"))
			{
				SyncCommand.SendUpdateClan(null);
			}

			GUILayout.BeginHorizontal();
			GUILayout.Label("Skill name");
			_skillName = GUILayout.TextField(_skillName);
			GUILayout.Label("Skill level");
			DebugPanel.NumericTextField(ref _skillLevel);
			GUILayout.EndHorizontal();
			if(GUILayout.Button("buy skill"))
			{
				// The purchase always targets the next level above the current one, as computed
				// inside SendBuySkill.
				ClanController.SendBuySkill(_skillName);
			}

			GUILayout.Space(30);

			GUILayout.Label("Fraction name");
			_fractionName = GUILayout.TextField(_fractionName);
			if(GUILayout.Button("Change fraction"))
			{
				FractionController.SendChangeFraction(_fractionName, null);
			}
			if (GUILayout.Button("Change fraction immediately"))
			{
				FractionController.DebugSendChangeFractionImmediately(_fractionName, null);
			}
			if (GUILayout.Button("update fraction"))
			{
				SyncCommand.SendUpdateFraction(null);
			}
			
			GUILayout.EndVertical();
		}

	}
}
