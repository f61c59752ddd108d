/*
 * A single battle-message row holding one UILabel. CreateEventUI adds the prefab under a parent,
 * activates it and sets its text and color. Show later replaces only the text and keeps the color.
 */
using UnityEngine;

public class EventInBattleUI : MonoBehaviour {
	[SerializeField]
	private UILabel _name;
	//--------------------------------------------------------------------
	public static EventInBattleUI CreateEventUI(string body, GameObject prefab, GameObject parent, Color color)
	{
		GameObject eventObject = NGUITools.AddChild(parent, prefab);
		eventObject.SetActive(true);
        eventObject.GetComponent<EventInBattleUI>()._name.text = body;
        eventObject.GetComponent<EventInBattleUI>()._name.color = color;
        return eventObject.GetComponent<EventInBattleUI>();
	}
	public void Show(string message)
	{
        _name.text = message;
	}
	//--------------------------------------------------------------------
}
