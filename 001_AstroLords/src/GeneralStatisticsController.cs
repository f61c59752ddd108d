/*
 * Rebuilds a table of collapsible stat category slots from a list of StatInfo and registers each
 * slot's toggle with the table's ProfileToggleContainer. The last list passed to Build is cached,
 * so OnEnable can rebuild it when the object is reactivated.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

public class GeneralStatisticsController : MonoBehaviour{
    [SerializeField]
    private ProfileCategorySlot _categoryPrefab;
    [SerializeField]
    private UITable _table;

    private ProfileToggleContainer _toggleContainer;

    private List<StatInfo> _data;

    public void OnEnable(){
        if (_data != null){
            Build(_data);
        }
    }

	// Use this for initialization
	void Start()
    {
        _toggleContainer = _table.gameObject.GetComponent<ProfileToggleContainer>();
	}
	
    public void Build(List<StatInfo> data)
    {
        _data = data;

        // Build can run before Start, so the container is looked up here as well.
        if (_toggleContainer == null)
        {
            _toggleContainer = _table.gameObject.GetComponent<ProfileToggleContainer>();
        }
        ClearTable();
        CreateElements(data);
        _table.repositionNow = true;
    }

    private void CreateElements(List<StatInfo> data){
        // The container's slot list is replaced rather than added to, in step with the children
        // being destroyed.
        _toggleContainer.AllSlots.Clear();

        for (int i = 0; i < data.Count; i++)
        {
            ProfileCategorySlot slot = NGUITools.AddChild(_table.gameObject, _categoryPrefab.gameObject, false).GetComponent<ProfileCategorySlot>();
            slot.Build(data[i], _table.gameObject);
            _toggleContainer.AllSlots.Add(slot.ToggleItem);
        }
    }

    private void ClearTable(){
       // Destroy is deferred to the end of the frame, so the child count stays fixed while this
       // loop runs.
       for (int i = 0; i < _table.gameObject.transform.GetChildCount(); i++)
        {
            Destroy(_table.gameObject.transform.GetChild(i).gameObject);
        }
    }

}
