/*
 * Observable store for the events screen, holding item lists per advisor plus the flat filtered
 * list. Only assigning EventItems notifies observers; changes to the map or to currentAdvisors do
 * not.
 */
using System.Collections.Generic;
using AstroLords.Observers;
using AstroLords.Quests;

[System.Serializable]
public class EventsModel : Observable
{
	private List<AstroLords.UI.Events.BaseEventItemData> _eventItems;
	private Dictionary<Advisors, List<AstroLords.UI.Events.BaseEventItemData>> _eventsByAdvisorMap;
	public readonly List<Advisors> currentAdvisors;

	public EventsModel()
	{
		_eventsByAdvisorMap = new Dictionary<Advisors, List<AstroLords.UI.Events.BaseEventItemData>>();
		_eventItems = new List<AstroLords.UI.Events.BaseEventItemData>();
		currentAdvisors = new List<Advisors>();
	}

	/// <summary>
	/// After this the map and item list are null, so a later call to GetEventsByType, clearEvents
	/// or the EventItems getter's users will throw; currentAdvisors is readonly, so it is only
	/// emptied.
	/// </summary>
	public void Dealloc()
	{
		_eventsByAdvisorMap.Clear();
		_eventsByAdvisorMap = null;
		currentAdvisors.Clear();
		_eventItems.Clear();
		_eventItems = null;
	}
	
	public List<AstroLords.UI.Events.BaseEventItemData> EventItems
	{					
		get { return _eventItems; }
		set
		{
			_eventItems = value;
			NotifyObservers();
		}		
	}
	
	/// <summary>
	/// Only the advisor map is cleared; EventItems keeps its old list until it is reassigned.
	/// </summary>
	public void clearEvents()
	{
		_eventsByAdvisorMap.Clear();
	}
	
	/// <summary>
	/// Creates an empty list on first request, so callers can add to the returned list directly.
	/// </summary>
	public List<AstroLords.UI.Events.BaseEventItemData> GetEventsByType(Advisors type)
	{
		if (!_eventsByAdvisorMap.ContainsKey(type))
			_eventsByAdvisorMap.Add(type, new List<AstroLords.UI.Events.BaseEventItemData>());
		
		return _eventsByAdvisorMap[type];
	}
}
