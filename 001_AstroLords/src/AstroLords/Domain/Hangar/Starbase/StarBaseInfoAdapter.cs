/*
 * Presents one player's starbase to hangar UI code through the StarBaseInfo contract by reading
 * values straight from the starbase model. The constructor resolves the model once from the player
 * and base ids and keeps that reference. Each property therefore reports the model's value at the
 * moment it is read. A statistics adapter is built once over the same model. Counts are exposed
 * both as plain numbers and as "current/limit" strings.
 */
using AstroLords.Base.Buildings;
using AstroLords.Player;
using Assets.Scripts.Datatypes;
using Astrolords.Datatypes;
using AstroLords.Base.Buildings.Starbase;

namespace AstroLords.Domain.Hangar.Starbase
{
	public class StarBaseInfoAdapter : StarBaseInfo
	{
	    private IReadonlyStarbaseModel _starbase;
	    private StarBaseStatisticsAdapter _statistics;

	    public StarBaseInfoAdapter(long baseId, long playerId)
		{
	        // Resolves the player, then the base, then its starbase. Both ids must resolve for
	        // this chain to reach a model.
	        _starbase = PlayerModel.GetPlayer(playerId).GetBaseModel(baseId).Starbase;
	        _statistics = new StarBaseStatisticsAdapter(_starbase);
		}

	    public override IReadonlyStarbaseModel Starbase
	    {
	        get { return _starbase; }
	    }

	    public override int HP
	    {
	        get { return Starbase.HealthLimit; }
	    }

	    public override int Level
	    {
	        get { return _starbase.Level; }
	    }

	    public override bool enabled
	    {
	        get { return Starbase.Enabled; }
	    }

	    public StarBaseStatistics statistics
	    {
	        get { return _statistics; }
	    }

	    public override bool accelerated
	    {
	        get { return Starbase.Switch.Accelerated; }
	    }

	    public override bool isUpgrading
	    {
	        get { return Starbase.CurrentProcessType == ProcessType.UPGRADE; }
	    }

	    public override bool switching
	    {
	        get { return Starbase.Switch.Switching; }
	    }

	    public override bool IsCannonsBroken
	    {
	        // Broken means fewer working than existing cannons. For example, 2 working of 3
	        // existing gives true, and 3 of 3 gives false.
	        get { return Starbase.WorkingCannonsCount < Starbase.ExistingCannonsCount; }
	    }

	    public override bool IsRadarsBroken
	    {
	        get { return Starbase.WorkingRadarsCount < Starbase.ExistingRadarsCount; }
	    }

	    public override int cannonCount
	    {
	        get { return Starbase.CannonsCount; }
	    }

	    public override string GetCurrentHealth
	    {
	        get { return string.Format("{0}/{1}", Starbase.HealthLimit, Starbase.HealthLimit); }
	    }

	    public override string GetRadarCurrentAndLimit
	    {
	        // Formats working over existing radars, so 1 working of 2 gives "1/2".
	        get { return string.Format("{0}/{1}", Starbase.WorkingRadarsCount, Starbase.ExistingRadarsCount); }
	    }

	    public override int RepairedRadarsCount
	    {
	        get { return Starbase.WorkingRadarsCount; }
	    }

	    public override int RepairedCannonsCount
	    {
	        get { return Starbase.WorkingCannonsCount; }
	    }

	    public override int RadarRadius
	    {
	        get { return Starbase.RadarRadius; }
	    }

	    public override int WeaponLimit
	    {
	        get { return Starbase.WeaponLimit; }
	    }

	    public override string GetCannonCurrentAndLimit
	    {
	        get { return string.Format("{0}/{1}", Starbase.WorkingCannonsCount, Starbase.ExistingCannonsCount); }
	    }

	    public override string GetCannonWeaponCurrentAndLimit
	    {
	        // Pairs the summed limited weapon quantity with the starbase's weapon limit, giving a
	        // string such as "8/20".
	        get { return string.Format("{0}/{1}", getCurrentWeaponsCount, Starbase.WeaponLimit); }
	    }

		public override int getCurrentWeaponsCount
		{
			get
			{
			    // Adds up cannon quantities and skips the -1 marker. For example, quantities 5, -1
			    // and 3 give 8, and no cannons give 0.
			    var currenWeapons = 0;
			    foreach (var cannon in Starbase.ExistingCannons)
			    {
                    // we should ignore unlimited cannons
			        if (cannon.quantity == -1) continue;

			        currenWeapons += cannon.quantity;
			    }

                return currenWeapons;
			}
		}

	    public override IReadonlyStarbaseCannonModel GetCannonByIndex(int index)
	    {
	        return Starbase.GetCannonByIndex(index);
	    }

	    public override IReadonlyStarbaseRadarModel GetRadarByIndex(int index)
	    {
	        return Starbase.GetRadarByIndex(index);
	    }
	}
}
