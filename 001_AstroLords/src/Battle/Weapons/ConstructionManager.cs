/*
 * Keeps a battle's live construction views keyed by id. It creates barriers from the initial
 * battle data, updates each live construction every tick, and drops those that have destroyed
 * themselves. Init itself does not add to the dictionary; entries arrive through AddConstruction.
 * Removal happens lazily in Update, directly through DestroyConstruction, or for everything
 * through DestroyAll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Battle.TrajectoryMath;
using UnityEngine;

namespace Battle.Weapons
{
	public class ConstructionManager
	{
		private readonly Dictionary<long, ConstructionView> _constructions =
			new Dictionary<long, ConstructionView>();

		public void Init(ArrayList constructionsData)
		{
			if (constructionsData == null)
			{
				return;
			}
			// Each entry gives type, id, position, size, and an angle that rotates the up vector
			// (0,1) into the construction's direction.
			foreach (CommandData constructionData in constructionsData)
			{
				var type = (EntityType) constructionData.GetInt("type");
				long id = constructionData.GetLong("constructionId");
				var pos = constructionData.GetVector2("pos");
				int size = constructionData.GetInt("size");
				int angle = constructionData.GetInt("angle");
				var direction = MathHlp.Rotate(angle, new Vector2(0, 1));

				switch (type)
				{
				
					// Only barriers are built, with the construction id passed as both id and
					// parent id; other types are logged and skipped.
					case EntityType.Barrier:
						BarrierView.Create(id, id, pos, direction, size);
						break;
					default:
						Debug.Log("Cant create construction of type " + type);
						break;
				}
			}
		}

		public void Update(long time)
		{
			// Destroyed ids are collected and removed after the loop, because removing from a
			// Dictionary while enumerating it throws.
			List<long> destroyedConstruction = null;
			foreach (ConstructionView construction in _constructions.Values)
			{
				if (construction.IsDestroyed)
				{
					if (destroyedConstruction == null)
					{
						destroyedConstruction = new List<long>();
					}
					destroyedConstruction.Add(construction.Id);
					continue;
				}
				IUpdatable item = construction;
				if (item != null)
				{
					item.Update(time);
				}
			}
			if (destroyedConstruction != null)
			{
				foreach (long constructionId in destroyedConstruction)
				{
					_constructions.Remove(constructionId);
				}
			}
		}

		public void AddConstruction(ConstructionView construction)
		{
			if (construction == null)
			{
				throw new ArgumentNullException("construction");
			}
			// After the assertion, a second Add of the same id also throws from the Dictionary.
			AppUtils.Assert(!_constructions.ContainsKey(construction.Id), "Construction can tbe added second time");
			_constructions.Add(construction.Id, construction);
		}

		public void DestroyConstruction(long constructionId)
		{
			ConstructionView constructionView = GetConstructionView(constructionId);
			if (constructionView == null)
			{
				return;
			}
			// The entry is removed before Destroy; unknown ids are ignored.
			_constructions.Remove(constructionId);
			constructionView.Destroy();
		}
		
		private ConstructionView GetConstructionView(long id)
		{
			if (!_constructions.ContainsKey(id))
			{
				return null;
			}
			return _constructions[id];
		}

		public List<ConstructionView> GetConstructionsByParentShellId(long parentShellId)
		{
			// A linear scan over all constructions; an empty list means none match.
			var result = new List<ConstructionView>();
			foreach (var constr in _constructions.Values)
			{
				if (constr.ParentShellId == parentShellId)
				{
					result.Add(constr);
				}
			}
			return result;
		}

		public void DestroyAll()
		{
			foreach (ConstructionView construction in _constructions.Values)
			{
				construction.Destroy();
			}
			_constructions.Clear();
		}

		public IEnumerable<ConstructionView> Constructions
		{
			// A live view of the dictionary values, not a copy.
			get { return _constructions.Values; }
		}
	}
}
