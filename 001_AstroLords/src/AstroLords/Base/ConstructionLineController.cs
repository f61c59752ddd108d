/*
 * Connects building conveyor events and the server to a base's ConstructionLine. The start and
 * removal hooks add or remove a building id, and removal then tries to move the queue head into
 * the freed line slot; Update runs the same move. A queue reorder is sent to the server first and
 * applied locally only when the response reports success.
 */
using AstroLords.Player;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Base {
	public class ConstructionLineController {
		public static void Update(IReadonlyBaseModel baseModel) {
			UpdateMovingFromQueueToLine(baseModel);
		}

		/// <summary>
		/// Moves at most one building per call. It stops quietly on a null base, a line that is not
		/// a ConstructionLine, an empty queue, a full line, a missing building, or too few energy
		/// workers to unpause its conveyor. For example, capacity 2 with 2 buildings in the line
		/// leaves the queue untouched.
		/// </summary>
		public static void UpdateMovingFromQueueToLine(IReadonlyBaseModel baseModel) {
			if (baseModel == null) {
				return;
			}
			var cl = baseModel.ConstructionLine as ConstructionLine;
			if (cl == null) {
				return;
			}
			if (cl.BuildingsInQueueCount <= 0) {
				return;
			}
			if (cl.BuildingsInLineCount >= cl.ConstructionLineCapacity) {
				return;
			}
			var bId = cl.GetBuildingInQueue(0);
			var bmodel = baseModel.GetBuildingById(bId);
			if (bmodel == null) {
				return;
			}
			if (!AutoPausingController.EnoughEnergyWorkersForUnpausing(bmodel.CurrProcessConveyor as IAutoPausable)) {
				return;
			}

			// Auto-pausing is re-evaluated only after a building has actually moved.
			cl.MoveFromQueueToLine();
			AutoPausingController.Update(baseModel as BaseModel2, true);
		}

		public static void OnBuildingModificationConveyorStarted(long buildingId, long baseId, long playerId) {
			var bm = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
			var cl = bm.ConstructionLine as ConstructionLine;
			var building = bm.GetBuildingById(buildingId);

			// The conveyor's IsInQueue flag decides which list gets the id; the lookups here
			// expect the player, base and building to exist.
			if (!building.CurrProcessConveyor.IsInQueue) {
				cl.AddToLine(buildingId);
			} else {
				cl.AddToQueue(buildingId);
			}
		}

		public static void OnBuildingModificationConveyorRemoved(long buildingId, long baseId, long playerId) {
			var bm = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
			var cl = bm.ConstructionLine as ConstructionLine;
			cl.Remove(buildingId);
			UpdateMovingFromQueueToLine(bm);
		}

		public static void SendSwapItemsInQueue(int ind1, int ind2, long baseId, long playerId, NetworkCommands.SendToServerResponseDelegate onResponse = null) {
			var bm = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId);
			var cl = bm.ConstructionLine as ConstructionLine;
			// Builds the whole queue in its post-swap order as conveyor ids, not building ids:
			// swapping 0 and 2 in [A, B, C] sends the conveyors of C, B, A.
			var queue = new System.Collections.ArrayList();
			for (var i = 0; i < cl.BuildingsInQueueCount; i++) {
				var bId = cl.GetBuildingInQueue(i);
				if (i == ind1) {
					bId = cl.GetBuildingInQueue(ind2);
				} else if (i == ind2) {
					bId = cl.GetBuildingInQueue(ind1);
				}
				var convId = bm.GetBuildingById(bId).CurrProcessConveyor.Id;
				queue.Add(convId);
			}

			var cmd = new CommandData(ServerCommand.ChangeBuildingQueue);
			cmd.SetLong("baseId", baseId);
			cmd.SetArray("queue", queue);
			// The local swap waits for a successful response so the client order follows the
			// server; onResponse is called whether or not the request succeeded.
			NetworkCommandsProcessor.SendToServer(cmd, new NetworkCommands.SendToServerResponseDelegate((CommandData responseData, CommandData requestData) => {
				if (NetworkCommandsProcessor.GetSuccess(responseData)) {
					cl.SwapQueue(ind1, ind2);
				}
				if (onResponse != null) {
					onResponse(responseData, requestData);
				}
			}));
		}
	}
}
