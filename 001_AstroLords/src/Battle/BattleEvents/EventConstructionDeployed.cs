/*
 * Turns a deployed construction shell into its placed constructions. The constructor collects one
 * description per entry of "constructionsCreated", or a single one from the top-level payload when
 * that array is absent. Execute then finds the shell and, for Barrier shells, creates a barrier
 * view per description. Finally it destroys the shell and raises OnConstructionCreated.
 */
using System;
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.BattleEvents
{
	public class EventConstructionDeployed : BattleEvent
	{

	    protected int _shellId;
	    protected System.Collections.Generic.List<ConstructionDescription> _constructionDescriptions;

        /// <summary>
        /// Each field keeps its default (zero, or Vector2.zero) when its key is missing, so a
        /// description can be built from partial data.
        /// </summary>
        protected class ConstructionDescription 
        {
            public readonly Vector2 Pos;
            public readonly int ConstructionId;
            public readonly int Size;

            public ConstructionDescription(CommandData data)
            {
                if(data.ContainsKey("size"))
                    Size = data.GetInt("size");

                if (data.ContainsKey("constructionId"))
                    ConstructionId = data.GetInt("constructionId");

                if (data.ContainsKey("pos"))
                    Pos = data.GetVector2("pos");
            }
        }

       
        
		public EventConstructionDeployed (CommandData data, long battleServerTime) : base (data, battleServerTime)
		{
			CommandDeserializer.Deserialize (this, data);

		    _constructionDescriptions = new System.Collections.Generic.List<ConstructionDescription>();

            // For example, an array of three entries yields three descriptions, while a payload
            // without the array still yields exactly one.
            if (data.ContainsKey("constructionsCreated"))
            {
                var constructions = data.GetArray("constructionsCreated");
                foreach (CommandData item in constructions)
                {
                    var desc = new ConstructionDescription(item);
                    _constructionDescriptions.Add(desc);
                }
            }
            else
            {
                var desc = new ConstructionDescription(data);
                _constructionDescriptions.Add(desc);
            }

            if (data.ContainsKey("shellId"))
            {
                _shellId = data.GetInt("shellId");
            }
        }
		
		public static event Action OnConstructionCreated = null;
		public override void Execute ()
		{		
            var shell = BattleInstance.Instance.shellManager.GetShell(_shellId, true);
		
            ConstructionShell constructionShell = shell as ConstructionShell;

		    // When the shell is missing or is not a construction shell, nothing happens: the shell
		    // is not destroyed and subscribers are not notified.
		    if (constructionShell == null)
		    {
		        return;
		    }

            foreach (var constructionDescription in _constructionDescriptions)
            {
                if (constructionShell.ShellType == EntityType.Barrier)
                {
                    BarrierView.Create(constructionDescription.ConstructionId, _shellId, constructionDescription.Pos, constructionShell.GetForwardAtServerTime(), constructionDescription.Size);
                }
            }

            // The shell is destroyed and subscribers are notified for any construction shell,
            // including non-barrier types that created no view above.
            BattleInstance.Instance.shellManager.DestroyShell(_shellId, true);

            if (OnConstructionCreated != null)
			{
				OnConstructionCreated ();
			}
		}		
	}
}
