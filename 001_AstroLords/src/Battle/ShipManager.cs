/*
 * Keeps the battle's registry of ships, keyed by id, built from the "ships" array of the battle's
 * CommandData, and the id of the ship the player controls. Ships are added through
 * DeserializeAndAddShip, which picks a prefab, takes an instance from the pool, initialises it and
 * stores it. Destroyed ships stay in the dictionary. UpdateShipsAlive then rebuilds the separate
 * alive list from it and notifies observers when that list changes. The controlled-ship id is
 * static and the instance is exposed through Instance, so Destroy must run before another battle
 * builds a new manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Config;
using AstroLords.Observers;

namespace Battle
{
	public class ShipManager : Observable
	{
		/// <summary>
		/// Set by the constructor and cleared by Destroy.
		/// </summary>
		public static ShipManager Instance { get; private set; }
		
		/// <summary>
		/// Holds every ship of the battle, destroyed or not, so that respawn lookups can still
		/// reach dead ships.
		/// </summary>
		private readonly Dictionary<long, ShipBase> _shipsDeadAndAlive;
		
		private readonly List<ShipBase> _shipsAlive;
        /// <summary>
        /// Wraps _shipsAlive, the list that UpdateShipsAlive maintains.
        /// </summary>
        public readonly ReadonlyList<ShipBase> ShipsAlive;
		
		/// <summary>
		/// Shared by all instances and read through ControlledShipId; -1 means no ship is
		/// controlled.
		/// </summary>
		private static int _currentShipId;

        public ShipManager(BattleInstance battle, CommandData data)
		{
			Instance = this;
			_shipsDeadAndAlive = new Dictionary<long, ShipBase>();
			_shipsAlive = new List<ShipBase>();
			ShipsAlive = new ReadonlyList<ShipBase>(_shipsAlive);
			
            if (data.ContainsKey("yourId"))
			{
				_currentShipId = data.GetInt("yourId");
			}
			else
			{
				_currentShipId = -1;
			}

			// Each added ship runs UpdateShipsAlive, so observers may be notified once for each
			// ship during construction.
			foreach (CommandData shipData in data.GetArray("ships"))
			{
				DeserializeAndAddShip(shipData);
			}
			
			// Read only after all ships are loaded, because CurrentShip returns null until the
			// controlled id is in the dictionary.
			if (CurrentShip != null)
			{
				InitialCurrentLordId = CurrentShip.LordId;
			}
			else
			{
				InitialCurrentLordId = -1;
			}
			
			// Runs after every ship is added, so an initiator is found whichever order the ships
			// came in.
			InitDroneIds();
		}

	    public ShipBase GetShipAliveByInd(int ind)
	    {
            return _shipsAlive[ind];
	    }

	    /// <summary>
	    /// Brings _shipsAlive in line with the dictionary: it adds ships that are not destroyed,
	    /// drops destroyed ones, then drops any that are no longer in the dictionary. It notifies
	    /// observers once, and only if something changed.
	    /// </summary>
	    public void UpdateShipsAlive()
		{
			bool shipsAliveChanged = false;
		    foreach (ShipBase ship in _shipsDeadAndAlive.Values)
		    {
				if (!ship.IsDestroyed && !_shipsAlive.Contains(ship))
				{
					_shipsAlive.Add(ship);
					shipsAliveChanged = true;
				}
					
				if (ship.IsDestroyed && _shipsAlive.Contains(ship))
				{
					_shipsAlive.Remove(ship);
					shipsAliveChanged = true;
				}
		    }
		    // Walks backwards so that RemoveAt does not shift the indices still to be visited, for
		    // example entries left behind by RemoveShip(id).
		    for (int i = _shipsAlive.Count - 1; i >= 0; i--)
		    {
				if (!_shipsDeadAndAlive.ContainsValue(_shipsAlive[i]))
				{
					_shipsAlive.RemoveAt(i);
					shipsAliveChanged = true;
				}
		    }
			
		    if (shipsAliveChanged)
			{
			    NotifyObservers();
			}
		}
		
		public IEnumerable<ShipBase> ShipsDeadAndAlive { get { return _shipsDeadAndAlive.Values; } }

		public ShipBase CurrentShip
		{
			get
			{
				// Reads the dictionary directly, so unlike GetShip this also returns the
				// controlled ship while it is destroyed.
				if (_currentShipId != -1 && _shipsDeadAndAlive.ContainsKey(_currentShipId)) 
                    return _shipsDeadAndAlive[_currentShipId];
                
				return null;
			}
            set
            {
                // Ships that cannot be selected are ignored, and so is re-selecting the current
                // ship; observers hear only about real changes.
                if (!value.ShipCanBeSelected() || _currentShipId == value.Id)
                    return;
                _currentShipId = value.Id;
                NotifyObservers();
            }
		}

	    public static int ControlledShipId { get { return _currentShipId; } }

		public long InitialCurrentLordId { get; private set; }
		
		public AppGlobalConstants.UserTeam PlayerTeam { get; private set; }

		private void InitDroneIds()
		{
			foreach (ShipBase ship in ShipsAlive)
			{
				if (ship.InitiatorShipId != -1)
				{
					// With the warning off, a missing or destroyed initiator gives null, and that
					// drone is not registered.
					ShipBase initiator = GetShip(ship.InitiatorShipId, false);
					if (initiator != null)
						initiator.AddDrone(ship.Id, ship.Type);
				}
			}
		}
		
        public ShipBase DeserializeAndAddShip(CommandData shipData)
		{
			// The server type is kept apart from the type used for the prefab, because a bot
			// preset's visualization can replace it; a visualization with ShipType NONE keeps the
			// server type.
			var serverShipType = (ShipType)shipData.GetInt("shipType");
			ShipType actualShipType = serverShipType;
			string presetName = shipData.GetString("preset", string.Empty);
			var visualization = BattleVisualizationConfig.Instance.GetBotPresetVisualization(presetName);
			if (visualization != null && visualization.ShipType != ShipType.NONE)
			{
				actualShipType = visualization.ShipType;
			}
			ShipBase newShipBase;
			if (ShipBase.IsStarbase(actualShipType))
			{
				int level;
				// A visualization's level takes priority over the level sent in the data.
				if (visualization != null)
				{
					level = visualization.StarbaseLevel;
				}
				else
				{
					level = shipData.GetInt("level");
				}
				string userName = shipData.GetString("username").ToUpper();
				bool isAlien = actualShipType == ShipType.ALIEN_STARBASE;
				StarbaseBase starbasePrefab = BattleResourceContainer.Instance.GetStarbasePrefab(level, isAlien);
                // Starbases come from the pool, using the prefab for their level and alien flag.
                StarbaseBase newStarbase = Pool.Instance.Pop(starbasePrefab) as StarbaseBase;
				newStarbase.InitStarbase(shipData, level, isAlien);
                newShipBase = newStarbase;
			}
			else
			{
			    ShipBase shipPrefab = BattleResourceContainer.Instance.GetShipPrefab(actualShipType);
                newShipBase = Pool.Instance.Pop(shipPrefab) as ShipBase;
			    newShipBase.Init(shipData);
			}

		    // Records the type the server sent, even when a visualization changed the prefab.
		    newShipBase.SetShipTypeOnServer(serverShipType);

            // The player's team is taken from the controlled ship when it is deserialized.
            if (newShipBase.Id == _currentShipId)
                PlayerTeam = newShipBase.UserTeam;

            // The indexer replaces any ship already stored under the same id instead of throwing.
            _shipsDeadAndAlive[newShipBase.Id] = newShipBase;

            UpdateShipsAlive();
			
            return newShipBase;
		}

        /// <summary>
        /// A missing id logs an error (unless showWarning is false) and returns null; a destroyed
        /// ship returns null without logging.
        /// </summary>
        public ShipBase GetShip(long shipId, bool showWarning = true)
		{
			if (!_shipsDeadAndAlive.ContainsKey(shipId))
			{
				if (showWarning)
					UnityEngine.Debug.LogError("cannot find ship with id: " + shipId);

				return null;
			}

			ShipBase result = _shipsDeadAndAlive[shipId];
			if (result.IsDestroyed)
			{
				return null;
			}
			
			return result;
		}
		
		/// <summary>
		/// Unlike GetShip, this returns the stored ship even when it is destroyed.
		/// </summary>
		public ShipBase GetDestroyedShipForRespawn(int shipId, bool showWarning = true)
		{
			if (!_shipsDeadAndAlive.ContainsKey(shipId))
			{
				if (showWarning)
					UnityEngine.Debug.LogError("cannot find ship with id: " + shipId);
				
				return null;
			}
			
			return _shipsDeadAndAlive[shipId];
		}
		
		public void Destroy()
		{
		    // Copies the ships into a list first, so the dictionary is not being enumerated while
		    // ships are removed.
		    List<ShipBase> allShips = new List<ShipBase>();
            foreach (var ship in _shipsDeadAndAlive.Values)
            {
                allShips.Add(ship);
            }
            foreach (var ship in allShips)
            {
				// Ships that are already destroyed are skipped; the others are removed with both
				// flags false.
				if(ship != null && ship.gameObject != null && !ship.IsDestroyed) 
				ship.RemoveShip(false, false);
            }
			UpdateShipsAlive();
			_shipsDeadAndAlive.Clear();
			// Resets the static controlled id, so ControlledShipId reads -1 after the battle.
			_currentShipId = -1;
		    Instance = null;
        }

	    public void RemoveShip(int id)
	    {
            if (_shipsDeadAndAlive.ContainsKey(id))
                _shipsDeadAndAlive.Remove(id);

            // The id is no longer in the dictionary, so the backward loop in UpdateShipsAlive
            // drops the ship from the alive list.
            UpdateShipsAlive();
	    }
	}
}
