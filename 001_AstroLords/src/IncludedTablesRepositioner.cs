/*
 * Repositions nested UITables from the innermost level outward, so inner tables are laid out
 * before the tables around them. For a start transform it collects UITables on the start and its
 * ancestors, outermost first, then on its descendants level by level. Each level's reposition is
 * scheduled with a delay that grows by 0.02 seconds, beginning with the deepest level. It runs for
 * its own transform and for each listed parent, and a click runs it too.
 */
using System.Collections.Generic;
using UnityEngine;

public class IncludedTablesRepositioner : MonoBehaviour
{
    [SerializeField] private List<Transform> _repositionedTablesParents;

    public void OnClick()
    {
        Reposition();
    }

    public void Reposition()
    {
        RepositionByParent(transform);
        if (_repositionedTablesParents != null)
        {
            foreach (var repositionedTablesParent in _repositionedTablesParents)
            {
                RepositionByParent(repositionedTablesParent);
            }						
        }
    }

    public void RepositionByParent(Transform repositionedTablesParent)
    {
        List<List<UITable>> repositionedPanels = new List<List<UITable>>();
        // Walking up and inserting at the front puts the outermost ancestor first; the start
        // transform itself is checked here too.
        for (Transform t = repositionedTablesParent; t != null; t = t.parent)
        {
            var tabl = t.GetComponent<UITable>();
            if (tabl != null)
            {
                repositionedPanels.Insert(0, new List<UITable> { tabl });
            }
        }



        List<Transform> currLevel = new List<Transform>();
        List<Transform> nextLevel = new List<Transform>();

        currLevel.Add(repositionedTablesParent);

        // Breadth-first walk over the descendants: each pass gathers the children of the current
        // level and records that level's tables.
        do
        {
            nextLevel.Clear();
            foreach (Transform item in currLevel)
            {
                for (int i = 0; i < item.childCount; i++)
                {
                    nextLevel.Add(item.GetChild(i));
                }
            }

            // The two lists swap roles, so the old level's list is cleared and reused on the next
            // pass.
            List<Transform> buff = currLevel;
            currLevel = nextLevel;
            nextLevel = buff;

            List<UITable> levelTables = null;
            foreach (Transform item in currLevel)
            {
                var table = item.GetComponent<UITable>();
                if (table == null)
                {
                    continue;
                }
                if (levelTables == null)
                {
                    levelTables = new List<UITable>();
                }
                levelTables.Add(table);
            }
            // Levels with no tables add no entry, so they add no delay.
            if (levelTables != null)
            {
                repositionedPanels.Add(levelTables);
            }
        } while (currLevel.Count > 0);


        // Delay is (Count - i) * 0.02, so the deepest level runs first. With an ancestor table, a
        // start table and one child-level table, Count is 3: the child runs at 0.02 s, the start
        // at 0.04 s and the ancestor at 0.06 s.
        for (int i = repositionedPanels.Count - 1; i >= 0; i--)
        {
            List<UITable> tablesOfLevel = repositionedPanels[i];

            // tablesOfLevel is a fresh local each iteration, so each delayed action repositions
            // its own level.
            MonoBehaviourInstance.ExecuteAfterDelay((repositionedPanels.Count - i) * 0.02f, () => {

                foreach (var table in tablesOfLevel)
                {
                    table.Reposition();
                }

            });
        }
    }
}
