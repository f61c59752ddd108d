/*
 * Removes a placed construction when executed; its id arrives through CommandDeserializer from the
 * "constructionId" attribute key and goes straight to the construction manager.
 */
using System;
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.BattleEvents
{
	public class EventConstructionDestroyed : BattleEvent
	{
		
		[CommandDeserializable("constructionId")]
		private int _constructionId;
		
		public EventConstructionDestroyed (CommandData data, long battleServerTime) : base (data, battleServerTime)
		{
			CommandDeserializer.Deserialize (this, data);
		}
		
		public override void Execute ()
		{
            BattleInstance.Instance.constructionManager.DestroyConstruction(_constructionId);
        }		
	}
}
