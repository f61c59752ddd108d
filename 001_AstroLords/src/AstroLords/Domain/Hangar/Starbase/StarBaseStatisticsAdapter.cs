/*
 * Presents a live starbase model through the StarBaseStatistics interface. Every figure is read
 * from the model on each access instead of being stored, so values follow the model as it changes.
 */
using AstroLords.Base.Buildings;

namespace AstroLords.Domain.Hangar.Starbase {
    public class StarBaseStatisticsAdapter : StarBaseStatistics {
        private IReadonlyStarbaseModel _starbase;

        public StarBaseStatisticsAdapter(IReadonlyStarbaseModel starbase) {
            _starbase = starbase;
        }
        
        public override int radarLimit {
            get { return _starbase.ExistingRadarsCount; }
        }
       
        public override int cannonLimit {
            get { return _starbase.ExistingCannonsCount; }
        }
       
        public override int radarRadius {
            get { return _starbase.RadarRadius; }
        }
       
        public override int repairedRadarsCount {
            get { return _starbase.WorkingRadarsCount; }
        }
       
        public override int repairedCannonsCount {
            get { return _starbase.WorkingCannonsCount; }
        }
       
        public override int weaponLimit {
            get { return _starbase.WeaponLimit; }
        }
       
        public override int healthLimit {
            get { return _starbase.HealthLimit; }
        }
       
        /// <summary>
        /// Current health is returned as the health limit, so an adapted starbase always shows full
        /// health.
        /// </summary>
        public override int currentHealth {
            get { return _starbase.HealthLimit; }
        }
    }
}
