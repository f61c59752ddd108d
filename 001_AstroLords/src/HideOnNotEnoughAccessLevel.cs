/*
 * Shows or hides this object based on the shown base. It hides when the base's access level is
 * below RequiredAccessLevel, or when the alien or ally flags match the shown player. The check
 * runs on each base change and once on the frame after Start. Because the object deactivates
 * itself, it subscribes in Awake and unsubscribes only in OnDestroy, so it keeps receiving changes
 * while inactive.
 */
using AstroLords.Base;
using UnityEngine;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;

public class HideOnNotEnoughAccessLevel : UnityEngine.MonoBehaviour
{
    [SerializeField]
    ObtainedAccessLevel RequiredAccessLevel;

    [SerializeField]
    bool HideOnAlienBase;

    [SerializeField]
    bool HideOnAllyBase;

    void Awake ()
    {
        BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
    }

    void OnDestroy()
    {
        BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
    }

    void Start()
    {
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            UpdateHiding();
        });
    }

    void OnShownBaseChanged()
    {
        UpdateHiding();
    }

    void UpdateHiding()
    {
        // With no shown base, the current visibility is left as it is.
        if (BaseView2.ShownBase == null)
            return;
        // && binds tighter than ||, so each flag is checked only together with its own player
        // test.
        if (BaseView2.ShownBase.AccessLevel < RequiredAccessLevel ||
            HideOnAlienBase && BaseView2.ShownPlayer.IsAlien ||
            HideOnAllyBase && BaseView2.ShownPlayer.IsAlly)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
