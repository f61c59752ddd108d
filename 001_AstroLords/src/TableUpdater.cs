/*
 * Repositions each listed ExtendedUITable, in list order, when the section tween completion
 * callback is invoked.
 */
using System.Collections.Generic;
using UnityEngine;

    public sealed class TableUpdater : BaseBehaviour
    {
        [SerializeField] private List<ExtendedUITable> _internalTables;
        
        public void onUnicalSectionTweenComplete()
        {
			foreach (var internalTable in this._internalTables)
			{
				internalTable.Reposition();
			}
        }
    }
