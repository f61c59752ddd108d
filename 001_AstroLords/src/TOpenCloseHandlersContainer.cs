/*
 * Exposes three tutorial open/close handlers through a static Instance, which the most recently
 * awakened container overwrites.
 */
using UnityEngine;

public class TOpenCloseHandlersContainer : MonoBehaviour {

	public TutorialOpenCloseHandler Armory;
	public TutorialOpenCloseHandler Ship;
	public TutorialOpenCloseHandler General;

    public static TOpenCloseHandlersContainer Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
}
