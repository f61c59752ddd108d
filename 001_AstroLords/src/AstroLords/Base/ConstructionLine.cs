/*
 * Keeps a base's two ordered lists of building ids, the construction line and the waiting queue,
 * with a buffable capacity for each, and calls NotifyObservers after every change. Buildings enter
 * through AddToLine or AddToQueue and leave both lists through Remove. MoveFromQueueToLine takes
 * the queue head to the end of the line and tells that building's conveyor it left the queue.
 * Capacities are BuffableInt objects built from the main building's level-1 config; UpdateFrom
 * rebuilds them and Destroy releases them.
 */
using System;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Observers;
using AstroLords.Player;

namespace AstroLords.Base {
	internal class ConstructionLine : Observable, IReadonlyConstructionLine {
        private readonly List<long> _buildingsInLine;
		private readonly List<long> _buildingsInQueue;

		private readonly long _baseId;
		private readonly long _mainBuildingId;
        private readonly long _playerId;

		/// <summary>
		/// Created in InitCapacityBuffables and replaced on each UpdateFrom; Destroy releases them
		/// when the line is discarded.
		/// </summary>
		private BuffableInt _constructionLineCapacity;
		private BuffableInt _constructionQueueCapacity;

		/// <summary>
		/// The passed lists are stored as references, not copied, so later changes by the caller
		/// appear here; Clone passes fresh copies.
		/// </summary>
		public ConstructionLine(List<long> buildingsInLine, List<long> buildingsInQueue, long baseId, long mainBuildingId, long playerId) {
			_baseId = baseId;
			_mainBuildingId = mainBuildingId;
			_playerId = playerId;

			_buildingsInLine = buildingsInLine;
			_buildingsInQueue = buildingsInQueue;

			InitCapacityBuffables(baseId, playerId, mainBuildingId);
		}

		/// <summary>
		/// Only the upper bound is checked, so an index at or past the end gives -1; index 2 on a
		/// line of two ids returns -1.
		/// </summary>
		public long GetBuildingInLine(int ind) {
			if (ind < _buildingsInLine.Count) {
				return _buildingsInLine[ind];
			}
			return -1;
		}

		public long GetBuildingInQueue(int ind) {
			if (ind < _buildingsInQueue.Count) {
				return _buildingsInQueue[ind];
			}
			return -1;
		}

		public int BuildingsInLineCount { get { return _buildingsInLine.Count; } }
		public int BuildingsInQueueCount { get { return _buildingsInQueue.Count; } }

		public bool QueueContains(long id) {
			return GetIndInQueue(id) != -1;
		}

		public bool LineContains(long id) {
			return GetIndInLine(id) != -1;
		}

		/// <summary>
		/// Linear search that returns the first matching position, or -1 when the id is absent;
		/// QueueContains relies on that -1.
		/// </summary>
		public int GetIndInQueue(long id) {
			for (var i = 0; i < _buildingsInQueue.Count; i++) {
				if (_buildingsInQueue[i] == id) {
					return i;
				}
			}
			return -1;
		}

		public int GetIndInLine(long id) {
			for (var i = 0; i < _buildingsInLine.Count; i++) {
				if (_buildingsInLine[i] == id) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Copies the ids one by one instead of sharing the other instance's lists, so the two stay
		/// independent; the capacity buffables are rebuilt from the other instance's ids.
		/// </summary>
		public void UpdateFrom(ConstructionLine constructionLine) {
			_buildingsInLine.Clear();
			_buildingsInQueue.Clear();

			foreach (var bId in constructionLine._buildingsInLine) {
				_buildingsInLine.Add(bId);
			}
			foreach (var bId in constructionLine._buildingsInQueue) {
				_buildingsInQueue.Add(bId);
			}
			InitCapacityBuffables(constructionLine._baseId, constructionLine._playerId, constructionLine._mainBuildingId);

			NotifyObservers();
		}

		public void AddToLine(long buildingId) {
			_buildingsInLine.Add(buildingId);
			NotifyObservers();
		}

		public void AddToQueue(long buildingId) {
			_buildingsInQueue.Add(buildingId);
			NotifyObservers();
		}

		/// <summary>
		/// List.Remove drops only the first match and does nothing when the id is absent, so one
		/// call clears the building from whichever list holds it.
		/// </summary>
		public void Remove(long buildingId) {
			_buildingsInQueue.Remove(buildingId);
			_buildingsInLine.Remove(buildingId);
			NotifyObservers();
		}

		/// <summary>
		/// The queue must not be empty, because index 0 of an empty list throws;
		/// ConstructionLineController checks the queue count and the line capacity before calling.
		/// </summary>
		public void MoveFromQueueToLine() {
			var bId = _buildingsInQueue[0];
			_buildingsInQueue.RemoveAt(0);
			_buildingsInLine.Add(bId);

			// If the building lookup returns null, only the lists change; otherwise a
			// ConveyorModel conveyor is told through ReturnFromQueue.
			var bModel = PlayerModel.GetPlayer(_playerId).GetBaseModel(_baseId).GetBuildingById(bId);
			if (bModel != null) {
				var conveyor = bModel.CurrProcessConveyor as ConveyorModel;
				if (conveyor != null) {
					conveyor.ReturnFromQueue();
				}
			}

			NotifyObservers();
		}

		/// <summary>
		/// Both indices must lie inside the queue; the two ids trade places and the others keep
		/// their order, so swapping 0 and 2 in [A, B, C] gives [C, B, A].
		/// </summary>
		public void SwapQueue(int ind1, int ind2) {
			var id1 = _buildingsInQueue[ind1];
			var id2 = _buildingsInQueue[ind2];
			_buildingsInQueue[ind1] = id2;
			_buildingsInQueue[ind2] = id1;

			NotifyObservers();
		}

		public int ConstructionLineCapacity {  get { return _constructionLineCapacity.Value; } }
		public int ConstructionQueueCapacity {  get { return _constructionQueueCapacity.Value; } }

		private void InitCapacityBuffables(long baseId, long playerId, long mainBuildingId) {
			// The old buffables are released first so that repeated calls from UpdateFrom do not
			// leave earlier ones behind.
			DestroyBuffables();
			var pc = new PredicatesCollection().AddBaseId(baseId).AddBuildingId(mainBuildingId).AddBuildingType(EntityType.MainBuilding);

			var config = BaseLogic.BuildingConfig.GetBuildingConfig(EntityType.MainBuilding).GetLevelConfig(1);

			// The line starts one below the config's LineCapacity, and each BuffableInt gets its
			// own copy of the base and main-building predicates.
			_constructionLineCapacity = new BuffableInt(config.LineCapacity - 1, "CONSTRUCTION_LINE/CAPACITY", playerId, pc.Copy());
			_constructionQueueCapacity = new BuffableInt(config.QueueCapacity, "WAITING_QUEUE/CAPACITY", playerId, pc.Copy());
		}

		public override string ToString() {
			var str =  string.Format("[ConstructionLine: LineCapacity={0}, QueueCapacity={1}]", ConstructionLineCapacity, ConstructionQueueCapacity);
			str += "line = (";
			foreach (var bId in _buildingsInLine) {
				str += bId + ", ";
			}
			str += "), queue=(";
			foreach (var bId in _buildingsInQueue) {
				str += bId + ", ";
			}
			str += ")]";
			return str;
		}

		public override void AddObserver(AstroLords.Observers.IObserver observer) {
			base.AddObserver(observer);
		}

		public override void RemoveObserver(AstroLords.Observers.IObserver observer) {
			base.RemoveObserver(observer);
		}

		public void Destroy() {
			DestroyBuffables();
		}

		private void DestroyBuffables() {
			if (_constructionLineCapacity != null) {
				_constructionLineCapacity.Destroy();
			}
			if (_constructionQueueCapacity != null) {
				_constructionQueueCapacity.Destroy();
			}
		}

		/// <summary>
		/// The new instance builds its own capacity buffables, and its owner must Destroy them
		/// separately.
		/// </summary>
		public ConstructionLine Clone() {
			var newBuildingsInLine = new List<long>();
			foreach (var b in _buildingsInLine) {
				newBuildingsInLine.Add(b);
			}
			var newBuildingsInQueue = new List<long>();
			foreach (var b in _buildingsInQueue) {
				newBuildingsInQueue.Add(b);
			}
			return new ConstructionLine(newBuildingsInLine, newBuildingsInQueue, _baseId, _mainBuildingId, _playerId);
		}
	}
}
