/*
 * Holds a star base's limits and counters. Radar and cannon limits, radar radius, repair counts
 * and current health are plain settable values. Health and weapon limits are read through buffable
 * values, which can be swapped and must be released with Destroy.
 */
using AstroLords;
using AstroLords.Buffs;


using Astrolords.Datatypes;
using AstroLords.Player;

namespace AstroLords.Domain.Hangar.Starbase
{
	public class StarBaseStatistics
	{

		#region Propeties

		private BuffableInt _healthLimit;
		private BuffableInt _weaponLimit;

		public StarBaseStatistics()
		{
			// Both limits start as zero-valued buffables tied to the current player, so
			// PlayerModel.CurrPlayer must be set before construction.
			_healthLimit = new BuffableInt(0, string.Empty, PlayerModel.CurrPlayer.Id, new PredicatesCollection());
			_weaponLimit = new BuffableInt(0, string.Empty, PlayerModel.CurrPlayer.Id, new PredicatesCollection());
		}

		public virtual int radarLimit { get; set; }

		public virtual int cannonLimit { get; set; }

		public virtual int radarRadius { get; set; }


		public virtual int repairedRadarsCount { get; set; }

		public virtual int repairedCannonsCount { get; set; }

		public virtual int weaponLimit
		{
			get
			{
				return _weaponLimit.Value;
			}
		}

		public virtual int healthLimit
		{
			get
			{
				return _healthLimit.Value;
			}
		}

		public virtual int currentHealth { get; set; }

		#endregion

		public void SetBuffables(BuffableInt healthLimit, BuffableInt weaponLimit)
		{
			// The previous buffables are destroyed before the new ones are stored. Those new ones
			// are then owned here and released by Destroy or by the next SetBuffables.
			DestroyBuffables();
			_healthLimit = healthLimit;
			_weaponLimit = weaponLimit;
		}

		public void Destroy()
		{
			DestroyBuffables();
		}

		private void DestroyBuffables()
		{
			if (_weaponLimit != null)
			{
				_weaponLimit.Destroy();
			}

			if (_healthLimit != null)
			{
				_healthLimit.Destroy();
			}
		}
	}
}
