/*
 * Removes an asteroid by id when executed; the id field is set only through
 * CommandDeserializer.Deserialize, using the key named in its attribute.
 */
using Astrolords.Datatypes;

namespace Battle.BattleEvents {

    public class EventAsteroidExplode : BattleEvent {

        [CommandDeserializable("asteroidId")]
        int _asteroidId;

        public EventAsteroidExplode(CommandData data, long battleServerTime) : base(data, battleServerTime) {
            CommandDeserializer.Deserialize(this, data);
        }


        public override void Execute() {
            BattleClient.Instance.asteroidManager.DestroyAsteroid(_asteroidId);
        }
    }

}
