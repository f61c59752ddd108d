/*
 * Wraps each clan action in a server command, sends it through NetworkCommandsProcessor, and on a
 * reply with no error applies the same change to the local models (ClansModel, ClanModel,
 * PlayerModel and PlayerShortInfoManager). Every Send method follows the same shape: a HaveRights
 * check, then building CommandData, then sending, then a callback that updates local state and
 * reports the server's success flag to the optional onResponse. UpdateClan runs the other way: it
 * rebuilds the whole local clan picture from a full server snapshot, both at login and after a
 * resync. The On* handlers apply single pushed events to the clan that the current player's
 * ClanName points at.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Player;

namespace AstroLords.Clans
{
	public static class ClanController
	{
		private static List<ServerCommand> _onlyClanLeaderCommands = new List<ServerCommand> { ServerCommand.ClanInvite, ServerCommand.ClanRename, ServerCommand.ClanDismiss, ServerCommand.ClanInviteWithdraw, ServerCommand.ClanMemberKick };
		private static List<ServerCommand> _onlyClanMemberCommands = new List<ServerCommand> { ServerCommand.ClanMemberLeave };
		private static List<ServerCommand> _onlyNotClanMemberCommands = new List<ServerCommand> { ServerCommand.DiplomacyClanCreate, ServerCommand.ClanInviteAccept, ServerCommand.ClanInviteReject };

		private static bool IsInClan
		{
			get { return false; }
		}

		private static bool IsClanLeader
		{
			get { return false; }
		}

		private static bool HaveRights(ServerCommand cmd)
		{
			return true;
		}

		public static void SendCreate(string name, Action<bool> onResponse = null)
		{
			// If HaveRights fails, the method returns without sending anything and onResponse is
			// never called, so callers must not wait on it; the same holds for every Send method
			// below.
			const ServerCommand command = ServerCommand.DiplomacyClanCreate;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.clanName, name);
			// The callback reads success first, then applies local changes only when
			// ShowErrorIfExists reports no error, so onResponse still fires on failure with the
			// server's success value.
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					var creationPrice = ClanConfig.Instance.CreationPrice;
					// The creation price is taken off the player's resources on the client so the
					// shown balance matches the server without waiting for a resync.
					creationPrice.SubtractFromPlayer(-1L, PlayerModel.CurrPlayer.Id);
					PlayerModel.CurrPlayer.UpdateClan(name);

					// The new clan is seeded locally with the current player as its only member,
					// holding the configured leader role, and with no skills, so it can be shown
					// before any sync arrives.
					var newClan = new ClanModel(name, new List<ClanMemberModel> { new ClanMemberModel(PlayerModel.CurrPlayerName, ClanConfig.Instance.LeaderRole) }, new Dictionary<string, int>());
					ClansModel.Instance.AddKnownClan(newClan);
					PlayerShortInfoManager.UpdateOwnClan(name);
				}
				
				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}

		public static void SendRename(string name, Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanRename;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.clanName, name);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				// No local rename is applied here; the new name reaches the client only through a
				// later UpdateClan snapshot.
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
				}

				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}

		public static void SendInvite(string playerName, Action<bool> onResponse = null)
		{
			// The invite limit is checked on the client before any request is sent; for example,
			// with MaxInvites 3 and 3 outgoing invites, an alert is shown and onResponse gets
			// false right away.
			if(ClansModel.Instance.CurrClan.MaxInvites <= ClansModel.Instance.InvitesOutcoming.Count)
			{
				PopUpController.Instance.showAlertWithMessageKey("INVITES_LIMIT_REACHED");
				if(onResponse != null)
				{
					onResponse(false);
				}
				return;
			}

			const ServerCommand command = ServerCommand.ClanInvite;
			if(!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.invitedUserName, playerName);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					// The outgoing invite is recorded locally only after the server accepts it, so
					// a failed invite never shows up in InvitesOutcoming.
					ClansModel.Instance.AddOutcomingInvite(playerName);
				}
				
				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}


		public static void SendInviteWithdraw(string playerName, Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanInviteWithdraw;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.username, playerName);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					ClansModel.Instance.WithdrawOutcomingInvite(playerName);
				}

				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}

		public static void SendInviteAccept(string name, Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanInviteAccept;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.clanName, name);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
				}

				// Joining changes the whole clan picture, so instead of patching models a full
				// clan sync is requested; onResponse reports the success of that second request,
				// after both round trips.
				if(success)
				{
					SyncCommand.SendUpdateClan(delegate(CommandData responseData2, CommandData requestData2) {
						success = NetworkCommandsProcessor.GetSuccess(responseData2);
						if(onResponse != null)
						{
							onResponse(success);
						}
					});
				}
				else if(onResponse != null)
				{
					onResponse(false);
				}
			});
		}

		public static void SendInviteReject(string name, Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanInviteReject;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.clanName, name);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if (!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					ClansModel.Instance.RejectInvite(name);
				}

				if (onResponse != null)
				{
					onResponse(success);
				}
			});
		}
		public static void SendKick(string playerName, Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanMemberKick;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.username, playerName);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					// The clan is found through the current player's ClanName, and RemoveMember
					// matches names exactly, so playerName must be in the same form as the stored
					// member names.
					var currClan = ClansModel.Instance.GetClan(PlayerModel.CurrPlayer.ClanName);
					currClan.RemoveMember(playerName);
				}

				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}

		public static void SendLeave(Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanMemberLeave;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					// Leaving only clears the player's clan name; the clan itself stays in
					// ClansModel's known clans.
					PlayerModel.CurrPlayer.UpdateClan(string.Empty);
					PlayerShortInfoManager.UpdateOwnClan(string.Empty);
				}
				
				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}

		public static void SendDismissClan(Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanDismiss;
			if (!HaveRights(command))
			{
				return;
			}

			var data = new CommandData(command);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					// DismissOwnClan removes the clan from the known list and also clears the
					// player's clan name.
					ClansModel.Instance.DismissOwnClan();
				}
				
				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}

		public static void OnLogin(CommandData serverReadyData)
		{
			UpdateClan(serverReadyData);
		}

		/// <summary>
		/// Rebuilds the local clan state from a snapshot; the login data and clan sync replies both
		/// come in this shape.
		/// </summary>
		public static void UpdateClan(CommandData data)
		{
			var updatePlayerClanInfo = false;

			// The top-level clanInvites array holds clan names inviting this player (incoming).
			// The clanInvites array inside the clan object holds player names this clan has
			// invited (outgoing).
			var clanInvites = new List<string>();
			if(data.ContainsKey(ServerCommandParam.clanInvites))
			{
				var clanInvitesArray = data.GetArray(ServerCommandParam.clanInvites);
				foreach(string clanInvite in clanInvitesArray)
				{
					clanInvites.Add(clanInvite);
				}
			}

			var invitesOutcoming = new List<string>();
			var clanData = data.GetCommandDataOrNull(ServerCommandParam.clan);
			ClanModel clanModel = null;
			if(clanData != null)
			{
				if (clanData.ContainsKey(ServerCommandParam.clanInvites))
				{
					var invitesArray = clanData.GetArray(ServerCommandParam.clanInvites);
					foreach (string invite in invitesArray)
					{
						invitesOutcoming.Add(invite);
					}
				}

				var name = clanData.GetString(ServerCommandParam.name);
				var members = new List<ClanMemberModel>();
				// clanMembers is read with no default, unlike clanSkills below, so a clan object
				// is expected to always carry a member list.
				var membersArray = clanData.GetArray(ServerCommandParam.clanMembers);
				foreach(CommandData member in membersArray)
				{
					// Member names are upper-cased before the comparison below; for example, a
					// member "bob" becomes "BOB" and matches when CurrPlayerName is "BOB".
					var memberName = member.GetString(ServerCommandParam.clanMemberName).ToUpper();
					var role = member.GetString(ServerCommandParam.clanMemberRole);
					members.Add(new ClanMemberModel(memberName, role));
					if(memberName == PlayerModel.CurrPlayerName)
					{
						updatePlayerClanInfo = true;
					}
				}
				// Skills are optional in the snapshot; each skill entry gives a name and a level,
				// and a repeated name would make Dictionary.Add throw.
				var skillsArray = clanData.GetArray(ServerCommandParam.clanSkills, null);
				var skills = new Dictionary<string, int>();
				if(skillsArray != null)
				{
					foreach(CommandData skill in skillsArray)
					{
						var key = skill.GetString(ServerCommandParam.name);
						var value = skill.GetInt(ServerCommandParam.level);
						skills.Add(key, value);
					}
				}
				clanModel = new ClanModel(name, members, skills);
			}

			// With no clan in the snapshot, clanModel stays null and only the invite lists are
			// replaced.
			ClansModel.UpdateClans(clanModel, clanInvites, invitesOutcoming);

			// The player counts as being in the clan only if their name showed up in the member
			// list; otherwise their clan is cleared, even if a clan object was sent.
			if(updatePlayerClanInfo)
			{
				PlayerModel.CurrPlayer.UpdateClan(clanModel.Name);
				PlayerShortInfoManager.UpdateOwnClan(clanModel != null? clanModel.Name : string.Empty);
			}
			else
			{
				PlayerModel.CurrPlayer.UpdateClan(string.Empty);
				PlayerShortInfoManager.UpdateOwnClan(string.Empty);
			}
		}

		public static void OnInviteReceived(CommandData data)
		{
			if(!data.ContainsKey(ServerCommandParam.clan)) return;
			// Here the clan parameter is a plain clan name string, not the nested clan object that
			// UpdateClan reads.
			var clanName = data.GetString(ServerCommandParam.clan);
			ClansModel.Instance.AddIncomingInvite(clanName);
		}

		public static void OnInviteAccepted(CommandData data)
		{
			if(!data.ContainsKey(ServerCommandParam.username)) return;
			var playerName = data.GetString(ServerCommandParam.username);
			// Events for a clan that is not loaded locally are ignored.
			var currClan = ClansModel.Instance.GetClan(PlayerModel.CurrPlayer.ClanName);
			if(currClan == null) return;
			// The joining player gets the configured default role, and their pending outgoing
			// invite is dropped.
			currClan.AddMember(playerName);
			ClansModel.Instance.WithdrawOutcomingInvite(playerName);
		}

		public static void OnMemberLeft(CommandData data)
		{
			string memberName;
			// The departed member's name may come under either key; username is checked first, and
			// the name is upper-cased to match how UpdateClan stores member names.
			if (data.ContainsKey(ServerCommandParam.username))
			{
				memberName = data.GetString(ServerCommandParam.username).ToUpper();
			}
			else if (data.ContainsKey(ServerCommandParam.clanMemberName))
			{
				memberName = data.GetString(ServerCommandParam.clanMemberName).ToUpper();
			}
			else
			{
				return;
			}
			var currClan = ClansModel.Instance.GetClan(PlayerModel.CurrPlayer.ClanName);
			if (currClan == null) return;
			currClan.RemoveMember(memberName);
		}

		public static void OnMemberExpelled(CommandData data)
		{
			// Expulsion needs the same local change as leaving, so it reuses that handler.
			OnMemberLeft(data);
		}
		

		/// <summary>
		/// This getter has a side effect: when clans are flagged as under development it shows an
		/// alert and returns true, so callers check it and abort.
		/// </summary>
		public static bool ShowErrorIfUnderDevelopment
		{
			get
			{
				if (ConfigGeneralVisualization.Instance.ClansUnderDevelopment)
				{
					PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.UnderDevelopment);
					return true;
				}
				return false;
			}
		}

		public static void SendBuySkill(string skillName, Action<bool> onResponse = null)
		{
			const ServerCommand command = ServerCommand.ClanBuySkill;
			if (!HaveRights(command))
			{
				return;
			}

			// The requested level is one above the current one, for example 2 becomes 3. It is
			// captured before the request, so the price lookup after IncSkill still uses 3.
			var newLevel = ClansModel.Instance.CurrClan.GetSkillLevel(skillName) + 1;

			var data = new CommandData(command);
			data.SetString(ServerCommandParam.clanSkill, skillName);
			data.SetInt(ServerCommandParam.level, newLevel);
			NetworkCommandsProcessor.SendToServer(data, delegate(CommandData responseData, CommandData requestData) {
				var success = NetworkCommandsProcessor.GetSuccess(responseData);
				if(!NetworkCommandsProcessor.ShowErrorIfExists(responseData))
				{
					ClansModel.Instance.CurrClan.IncSkill(skillName);
					// Levels is zero-based while skill levels start at 1, so level 3 is priced
					// from Levels[2].
					var price = ClanSkillsConfig.Instance.GetSkillConfig(skillName).Levels[newLevel - 1].Price;
					price.SubtractFromPlayer(PlayerModel.CurrPlayer.GetBaseIdByIndex(0), PlayerModel.CurrPlayer.Id);

					// Clan buffs are recalculated after the skill level changes, so any buffed
					// values pick up the new level.
					BuffsController.UpdateClanBuffs(PlayerModel.CurrPlayer.Id);
				}
				
				if(onResponse != null)
				{
					onResponse(success);
				}
			});
		}

	}
}
