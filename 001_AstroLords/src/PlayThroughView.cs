/*
 * Exposes the live instance and its construction window statically, clearing that reference on
 * destroy only if it still points here.
 */
using AstroLords.Buildings.View;

using UnityEngine;

public class PlayThroughView : MonoBehaviour
{
    public static PlayThroughView Instance { get; private set; }

    public UIConstructionWindow PlaceBuildingDialog;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
