/*
 * Models a factory building that owns one conveyor per config slot with a product at the current
 * level. UpdateConveyorsFrom reconciles the conveyor list against those slots. It matches incoming
 * conveyors by product type, clones or copies state into them, fills unmatched slots with
 * unassigned placeholders whose id is -1, and trims extra entries. The constructor, the Level
 * setter, UpdateFrom and ChangeBranch all go through that reconcile. The factory observes each of
 * its conveyors and re-raises every change to its own observers, and its energy and worker use
 * include the conveyors' use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Observers;
using Assets.Scripts.Clean.Player;
using Assets.Scripts.Datatypes;
using BaseLogic;
using AstroLords.Base.Configuration;
using AstroLords.Base.Configuration.EntitiesConfigs;
using Astrolords.Datatypes;


namespace AstroLords.Base.Buildings
{
	internal class FactoryBuildingModel : BuildingModel, IReadonlyBuildingModel, IReadonlyProducingBuildingModel, IObserver
	{
		private List<ConveyorModel> _conveyors;
		private List<IReadonlyConveyorModel> _conveyorsReadonly;
		private int _baseInd;

		public FactoryBuildingModel(long id, long baseId, int baseInd, long playerId, EntityType buildingType, HexCoo[] positions,
			int level, ProcessType currentProcessType, ConveyorModel buildingUpgradingConveyor, List<ConveyorModel> assignedConveyors)
			: base(id, baseId, playerId, buildingType, positions, level, currentProcessType, buildingUpgradingConveyor)
		{
			_baseInd = baseInd;
			// On first construction _conveyors is null, so every kept entry is a clone; the passed
			// conveyors can then be destroyed without affecting the model.
			UpdateConveyorsFrom(assignedConveyors);

			foreach (var conv in assignedConveyors)
			{
				conv.Destroy();
			}
		}

		#region IReadonlyBuildingModel Members

		public IEnumerable<IReadonlyConveyorModel> Conveyors
		{
			get
			{
				return _conveyorsReadonly;
			}
		}

		public int AssignedConveyorsCount
		{
			get
			{
				// Counts only conveyors with a real id; placeholders with id -1 are not counted.
				int count = 0;

				foreach(var conv in _conveyors)
				{
					if (conv.Id != -1)
					{
						count++;
					}
				}

				return count;
			}
		}

		public int ConveyorsCount
		{
			get
			{
				return _conveyors.Count;
			}
		}

		public ConveyorModel GetProducingConveyorByInd(int ind)
		{
			// There is no bounds check, so an index outside 0 to ConveyorsCount-1 throws.
			return _conveyors[ind];
		}

		public IReadonlyConveyorModel GetProducingConveyor(long id)
		{
			// Returns the first conveyor whose id matches, or null when none does.
			foreach (var conv in _conveyors)
			{
				if (conv.Id == id)
				{
					return conv;
				}
			}

			return null;
		}

		public IReadonlyConveyorModel GetProducingConveyor(EntityType type)
		{
			foreach (var conv in _conveyors)
			{
				if (conv.ResultType == type)
				{
					return conv;
				}
			}

			return null;
		}


		#endregion

		#region IProducingBaseModel Members

		private void UpdateConveyorsFrom(List<ConveyorModel> existingConveyors)
		{
			// The first call creates both lists. A later call with null destroys and clears every
			// conveyor, so each slot is rebuilt as a fresh placeholder.
			if (_conveyors == null)
			{
				_conveyors = new List<ConveyorModel>();
				_conveyorsReadonly = new List<IReadonlyConveyorModel>();
			}
			else if (existingConveyors == null)
			{
				foreach (var conv in _conveyors)
				{
					conv.Destroy();
				}
				_conveyors.Clear();
				_conveyorsReadonly.Clear();
			}
			
			// The index advances only on slots that have a product, so entry n of the list is the
			// n-th product slot.
			int convIndex = 0;
			foreach (var conveyor in CurrLevelConfig.ConveyorSlots.Values)
			{
                if (conveyor.Product == null) 
                {
                    continue;
                }

                ConveyorModel model = null;
                if (existingConveyors != null)
				{
                    foreach (var existingConv in existingConveyors)
					{
						// The first incoming conveyor with the same product type wins; later
						// duplicates are ignored.
						if (existingConv.ResultType == conveyor.Product.ProductType)
						{
							model = existingConv;
							break;
						}
					}
				}

				// When the list is too short, a clone of the match or a new placeholder is
				// appended, and the factory subscribes to it.
				if (_conveyors.Count <= convIndex)
				{
					ConveyorModel conv = null;
					if (model == null)
					{
                        conv = new ConveyorModel(-1, BaseId, PlayerId, Id, conveyor.Product.ProductType, 0, 0, false, false, 0, BuildingType, Level, false);
					}
					else
					{
						conv = model.Clone();
					}
					_conveyors.Add(conv);
					_conveyorsReadonly.Add(conv);
					conv.AddObserver(this);
				}
				else if (model == null)
				{
					// An existing entry with no match is reset in place from a temporary
					// placeholder. The same object and its observers stay alive, and the temporary
					// one is destroyed.
					var placeholder = new ConveyorModel(-1, BaseId, PlayerId, Id, conveyor.Product.ProductType, 0, 0, false, false, 0, BuildingType, Level, false);
					_conveyors[convIndex].UpdateFrom(placeholder);
					placeholder.Destroy();
				}
				else
				{
					_conveyors[convIndex].UpdateFrom(model);
				}
				convIndex++;
			}

			// Entries beyond the product slot count are unsubscribed, destroyed and removed. For
			// example, with 2 product slots and 3 entries, index 2 is removed.
			while (convIndex < _conveyors.Count)
			{
				_conveyors[convIndex].RemoveObserver(this);
				_conveyors[convIndex].Destroy();
				_conveyors.RemoveAt(convIndex);
				_conveyorsReadonly.RemoveAt(convIndex);
			}
		}
		#endregion

		public override void Destroy()
		{
			base.Destroy();
			foreach (var conv in _conveyors)
			{
				conv.RemoveObserver(this);
				conv.Destroy();
			}
		}

        /// <summary>
        /// This is the observer callback from any owned conveyor; it forwards the change to the
        /// factory's observers.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            NotifyObservers();
        }

		public override int Level
		{
			get
			{
				return base.Level;
			}

			// The new level is assigned first, then clones of the current conveyors are fed back
			// through the reconcile. Matching by product type lets conveyors keep their state
			// across the level change, and the snapshot clones are destroyed afterwards.
			protected set
			{
				base.Level = value;
				var movedConveyors = new List<ConveyorModel>();
				foreach (var conv in _conveyors)
				{
					movedConveyors.Add(conv.Clone());
				}
				UpdateConveyorsFrom(movedConveyors);

				foreach (var conv in movedConveyors)
				{
					conv.Destroy();
				}
			}
		}

        public override void UpdateFrom(BuildingModel buildingModel)
		{
			base.UpdateFrom(buildingModel);

            // buildingModel must be a FactoryBuildingModel; otherwise the as-cast gives null and
            // reading _conveyors throws. The other model's conveyors are only read: matches are
            // cloned or copied, not taken.
            var fabModel = buildingModel as FactoryBuildingModel;

            UpdateConveyorsFrom(fabModel._conveyors);
			NotifyObservers();
		}

		public void StartProducing(long id, long startTime, int count, EntityType type)
		{
			// Orders on the first conveyor whose product matches the type; if no conveyor matches,
			// nothing happens.
			for (int i = 0; i < _conveyors.Count; i++)
			{
				if (_conveyors[i].ResultType == type)
				{
					_conveyors[i].Order(id, startTime, count);
					return;
				}
			}
		}

		public void OnProducingFinished(long id)
		{
			// The lookup is by conveyor id, and a matching conveyor must exist, since a null order
			// throws on RemoveOrder.
			ConveyorModel order = null;
			foreach (var conv in _conveyors)
			{
				if (conv.Id == id)
				{
					order = conv;
					break;
				}
			}

			order.RemoveOrder();
		}

		public void PauseProducing()
		{
	
		}

		public void UnPauseProducing()
		{

		}

		protected override int EnergyConsumptionVirtual
		{
			get
			{
				// The building's own consumption plus the sum over all conveyors, placeholders
				// included.
				var val = base.EnergyConsumptionVirtual;

				foreach (var conv in _conveyors)
				{
					val += conv.EnergyConsumption;
				}

				return val;
			}
		}

		protected override int WorkerConsumptionVirtual
		{
			get
			{

				var val = base.WorkerConsumptionVirtual;

				foreach (var conv in _conveyors)
				{
					val += conv.WorkerConsumption;
				}
				return val;
			}
		}

		public override string ToString()
		{
			string res = base.ToString() + "\n";
			foreach (var conv in _conveyors)
			{
				res += conv.ToString() + "\n";
			}

			return res;
		}

		public override BuildingModel Clone()
		{
			// Deep copies the conveyors and the current process conveyor; the new factory's
			// constructor clones these copies again and destroys them.
			var conveyors = new List<ConveyorModel>();
			foreach (var conv in _conveyors)
			{
				conveyors.Add(conv.Clone());
			}
            ConveyorModel convCopy = CurrProcessConveyor == null ? null : ((CurrProcessConveyor as ConveyorModel).Clone());
            return new FactoryBuildingModel(_id, _baseId, _baseInd, PlayerId, BuildingType, Positions, Level, CurrentProcessType, convCopy, conveyors);
		}

		public override void ChangeBranch(EntityType selectedBranch)
		{
			base.ChangeBranch(selectedBranch);
			// Passing null makes the reconcile discard all conveyors and rebuild them as
			// placeholders for the new branch.
			UpdateConveyorsFrom(null);
		}
	}
}
