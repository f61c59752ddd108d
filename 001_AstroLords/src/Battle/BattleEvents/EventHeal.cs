/*
 * Applies server-given hull and shield values to a ship through HealHP and HealShield, then shows
 * a notification of how much each changed.
 */
using Astrolords.Datatypes;

namespace Battle.BattleEvents {

    public class EventHeal : BattleEvent {

        private int _shipId;
        /// <summary>
        /// -1 marks a value absent from the payload; an absent value is neither applied nor counted
        /// in the notification.
        /// </summary>
        private int _hp = -1;
        private int _shiled = -1;

        public EventHeal(CommandData data, long battleServerTime) : base(data, battleServerTime) {
            if (data.ContainsKey("shipId")) {
                _shipId = data.GetInt("shipId");
            }

            if (data.ContainsKey("hp")) {
                _hp = data.GetInt("hp");
            }

            if (data.ContainsKey("shield")) {
                _shiled = data.GetInt("shield");
            }
        }


        public override void Execute() {
            ShipBase ship = BattleInstance.Instance.shipManager.GetShip(_shipId);

            if (ship == null) {
                return; //during replying or zeoing events can occur, that is normal.
            }

            int prevHP = ship.CurrHP;
            int prevShield = ship.CurrShieldHP;
            // The delta is old minus new, so a heal gives a negative number: HP 80 healed to 100
            // yields -20, and an absent hp yields 0.
            int deltaHP = _hp != -1 ? prevHP - _hp : 0;
            int deltaShield = _shiled != -1 ? prevShield - _shiled : 0;

            if (_hp != -1) {
                ship.HealHP(_hp);
            }

            if (_shiled != -1) {
                ship.HealShield(_shiled);
            }

            DamageNotificationView.Create(deltaShield, deltaHP, ship.transform.position);
        }

        /// <summary>
        /// Two heals are equal when ship, hp and shield all match, which lets
        /// BattleEventProcessor.AddEvent drop a repeated heal that is still waiting in its queue.
        /// </summary>
        public override bool Equals(BattleEvent inEvent) {
            if (!(inEvent is EventHeal)) {
                return false;
            }

            EventHeal evt = (EventHeal)inEvent;

            if (evt._shipId != _shipId) {
                return false;
            }

            if (evt._hp != _hp) {
                return false;
            }

            if (evt._shiled != _shiled) {
                return false;
            }

            return true;
        }
    }
}
