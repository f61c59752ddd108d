/*
 * Defines a tutorial step that sends a server command described by a JSON string and finishes when
 * the server replies. On becoming current, it parses the JSON into CommandData. It then replaces
 * placeholder keys with live ids and counts from the player and quest models, and sends the
 * result. The response callback reports the step complete to the playing chapter.
 */
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Quests;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Tutorial {
	public class TutorialSendCommandStep : TutorialStep {

		public string CommandJson = string.Empty;

		public TutorialSendCommandStep(string name, bool isMilestone, bool isOptional, bool isFacultative,
		                         string onCurrentTipKey, Advisors onCurrentTipAdvisor, string commandJson, float duration)
			: base(name, isMilestone, isOptional, isFacultative, onCurrentTipKey, onCurrentTipAdvisor, duration) {
			CommandJson = commandJson;
		}
		public override string DefaultDebugName {
			get { return string.Format("Sending command {0}", CommandJson); }
		}

		public override bool IsAccessible {
			get {
				return true;
			}
		}
		public override TutorialStep Clone() {
			return new TutorialSendCommandStep(Name, IsMilestone, IsOptional, IsFacultative, OnCurrentTipKey, OnCurrentTipAdvisor, CommandJson, Duration);
		}

		public override void OnEditingGUI() {
			base.OnEditingGUI();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Command json");
			CommandJson = GUILayout.TextField(CommandJson);
			GUILayout.EndHorizontal();
		}

		private bool _commandIsSending;
		
		public override void OnBecameCurrentStep() {
			base.OnBecameCurrentStep();
			CommandData commandData = CommandDataConverter.FromJsonStringToCommandData(CommandJson, "parsing json from " + "TutorialSendCommandStep");
			DoCommandSubstitution(commandData);
			
			// Completion waits for the server response; the callback ignores both the response and
			// the request.
			NetworkCommandsProcessor.SendToServer(commandData,
			                                      OnCommandSent);

			_commandIsSending = true;
		}

		private void OnCommandSent(CommandData responseData, CommandData requestData) {
			TutorialController.PlayedChapter.OnStepCompleted(this);
		}

		/// <summary>
		/// Each placeholder key names a source and a target field. For example, LordInd_To_lordId
		/// with value 0 looks up general 0 and writes its id to lordId. Placeholder keys stay in
		/// the data. Except for the entity count, a target is left unchanged when its lookup gives
		/// nothing.
		/// </summary>
		private void DoCommandSubstitution(CommandData data) {
			LordInfo receiver = null;
			if (data.ContainsKey("LordInd_To_lordId")) {
				int lordInd = data.GetInt("LordInd_To_lordId");
				receiver = PlayerModel.CurrPlayer.GetGeneralByInd(lordInd);
				if (receiver != null) {//Guarding for situation when has not account yet
					data.SetLong("lordId",
					             receiver.Id);
				}
			}
			// Stays -1 without a BaseInd_To_baseId key, and is then passed as -1 to the entity
			// count below.
			long baseId = -1;
			if (data.ContainsKey("BaseInd_To_baseId")) {
				int baseInd = data.GetInt("BaseInd_To_baseId");
				baseId = PlayerModel.CurrPlayer.GetBaseIdByIndex(baseInd);
				if (baseId != -1) {
					data.SetLong("baseId",
					             baseId);
				}
			}
			if (data.ContainsKey("QuestName_To_id")) {
				string questName = data.GetString("QuestName_To_id");
				QuestModel quest = QuestsModel.Instance.GetQuestByName(questName);
				if (quest != null) {
					long questId = quest.Id;
					if (questId != -1) {
						data.SetLong("id",
						             questId);
					}
				}
			}
			
			if (data.ContainsKey("QuestBattle_To_battleId")) {
				string questName = data.GetString("QuestBattle_To_battleId");
				QuestModel quest = QuestsModel.Instance.GetQuestByName(questName);
				if (quest != null) {
					string battleId = quest.BattleId;
					if (!string.IsNullOrEmpty(battleId)) {
						data.SetString("battleId",
						             battleId);
					}
				}
			}
			
			// Relies on the general found for LordInd_To_lordId; without that key, or without a
			// general, the quantity is not set.
			if (data.ContainsKey("ShellsQuantityInSlot_To_quantity")) {
				int slotInd = data.GetInt("ShellsQuantityInSlot_To_quantity");
				if (receiver != null) {
					int shellCount = receiver.ship.GetWeaponQuantity(slotInd);
					data.SetInt("quantity",
					             shellCount);
				}
			}
			if (data.ContainsKey("EntitiesQuantityOnBase_To_value")) {
				EntityType entityType = Entity.NameToEntityType(data.GetString("EntitiesQuantityOnBase_To_value"));
				int quantity = PlayerModel.CurrPlayer.EntitiesCount(entityType, baseId);
				data.SetInt("value", quantity);
			}
		}
	}
}
