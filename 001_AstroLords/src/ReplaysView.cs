/*
 * Shows a popup that lists replays as ReplayView rows in a table. Show opens the popup and calls
 * Init, which sizes the row pool to the list, fills each row in order and schedules a table
 * layout.
 */
using System.Collections.Generic;
using UnityEngine;


public class ReplaysView : MonoBehaviour
{
    [SerializeField]
    private ReplayView _itemPrefab;

    [SerializeField]
    private UITable _table;

    private List<ReplayView> _items = new List<ReplayView>();

    public static void Show(List<RepeatInfo> replays)
    {
        var window = PopUpController.Instance.showPopUp("Profile/ReplaysPopup").GetComponent<ReplaysView>();
        window.Init(replays);
    }

    public void Init(List<RepeatInfo> replays)
    {
        _itemPrefab.gameObject.SetActive(false);

		// The loop below indexes _items by position, so this call must leave at least
		// replays.Count rows.
		AppUtils.AdjustViewsCount(_items, _table.gameObject, _itemPrefab, replays.Count, true);

        for (int i = 0; i < replays.Count; i++)
        {
            _items[i].Show(replays[i]);
        }

        // Invoke looks up the method by its name string, so renaming Reposition breaks this
        // delayed layout without any compile error.
        Invoke("Reposition", 0.3f);
    }

    private void Reposition()
    {
        _table.Reposition();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
