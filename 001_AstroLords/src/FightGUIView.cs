/*
 * Holds the battle and arena GUI roots and exposes the live instance statically; in the editor,
 * outside play mode, it hides both roots on Awake.
 */
using UnityEngine;

[ExecuteInEditMode]

public class FightGUIView : MonoBehaviour 
{
    public static FightGUIView Instance { get; private set; }

    public GameObject _battleGUIParent;
    public GameObject _arenaGUIParent;

    private void Awake()
    {
        Instance = this;

        if (! Application.isPlaying)
        {
            _battleGUIParent.SetActive(false);
            _arenaGUIParent.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
