/*
 * Keeps a battle's live shells in one list keyed by shell id. Init builds shells from server data
 * through ShellConfig.CreateShell, Update prunes destroyed shells and then ticks the ones
 * implementing IUpdatable, and the destroy methods explode or destroy a shell before removing it
 * from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using System.Linq;
using Battle.Weapons;

namespace Battle.Weapons {
	public class ShellManager {
		private readonly List<Shell> _shells = new List<Shell>();

		public ShellManager() {
		}

		public void Init(ArrayList shellsData) {
			if (shellsData == null)
			{
				return;
			}

            foreach (CommandData data in shellsData)
            {
				var shellType = (EntityType)data.GetInt("shellType");
				var ownerId = data.GetLong("ownerId");
				var time = data.GetLong("creationTime");
				int shellId = 1;
				// Entries ShellConfig cannot build come back null and are skipped; single-use
				// shells are initialised but not stored.
				var shell = ShellConfig.CreateShell(data, time, shellType, ownerId);
				if (shell == null)
				{
					continue;
				}
				shell.Init(shellId, ownerId);

				if (!shell.IsSingleUse)
					BattleInstance.Instance.shellManager.AddShell(shell);
			}
		}


		public IEnumerable<Shell> GetShells() {
			return _shells;
		}

		public void Update(long time) {
			// Pruning first means shells already destroyed are never ticked.
			_shells.RemoveAll(s => s.IsDestroyed);

			foreach (var shell in _shells) {
				var updatable = shell as IUpdatable;
				if (updatable != null) {
					updatable.Update(time);
				}
			}
		}

		public void AddShell(Shell shell) {
			if (shell == null) {
				throw new ArgumentNullException("shell");
			}

			// A duplicate id is ignored without logging, so the first shell with that id stays;
			// this keeps ids unique for GetShell, whose SingleOrDefault throws when two shells
			// share an id.
			if(GetShell(shell.Id, false) != null)
				return; // * Already exists

			_shells.Add(shell);
		}

		public void DestroyShell(int id, bool explode) {
		    var shell = GetShell(id, true);
		    if (shell == null)
		    {
		        return;
		    }

		    DestroyShell(shell, explode);
		}

		public Shell GetShell(int id, bool showWarning = true) {
			Shell shell = _shells.SingleOrDefault(s => s.Id == id);
			// Logs only when the caller asks for the warning and network logging is enabled.
			if (showWarning && shell == null && AppGlobalVariables.LoggingNetworkEnabled)
            {
                Debug.Log("cannot find shell with id: " + id);
			}

			return shell;
		}

		/// <summary>
		/// Every shell is destroyed without exploding before the list is emptied.
		/// </summary>
		public void DestroyAllShells() {
			foreach (var shell in _shells) {
				shell.Destroy();
			}
			_shells.Clear();
		}

        private void DestroyShell(Shell shell, bool explode)
        {
            if (explode)
                shell.Explode();
            else
                shell.Destroy();

            _shells.Remove(shell);
        }
	}
}
