/*
 * Carries the nested "asteroid" payload and, when executed, hands it with the event's creation
 * time to the asteroid manager, which spawns the asteroid.
 */
using Astrolords.Datatypes;

namespace Battle.BattleEvents
{
	public class EventAsteroidCreate : BattleEvent
	{
		readonly CommandData _asterdoidData;
		
		public EventAsteroidCreate(CommandData data, long battleServerTime) : base(data, battleServerTime) {
			_asterdoidData = data.GetCommandData("asteroid");
		}
	
		
		public override void Execute() {
			BattleClient.Instance.asteroidManager.AddAsteroid(_asterdoidData, CreationServerTime);
		}
	}
}
