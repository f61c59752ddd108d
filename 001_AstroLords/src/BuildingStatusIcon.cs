/*
 * Shows a building's status badges and, for the main building, a countdown to the shown base's
 * expiration. SetState fills the icon slots in a fixed order (pause, over-limit, in-queue), so
 * active badges always sit in the lowest slots with no gaps. It then records the building type,
 * which Update uses every frame to refresh the countdown text. The label stays hidden until the
 * remaining time drops below the configured advance-notice interval.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;
using System.Collections.Generic;

public class BuildingStatusIcon : MonoBehaviour
{
    [SerializeField] private List<UISprite> _icons;
    [SerializeField] private UILabel _asteroidExpirationLabel;
    [SerializeField] private string _overlimitSpriteName;

    private EntityType _buildingType;

    public BuildingStatusIcon()
    {
    }

    public void SetState(bool manualPaused, bool autopaused, bool overlimit, bool inQueue, EntityType buildingType)
    {
        // Slot cursor: each active state takes the next free slot. With only "overlimit" and
        // "inQueue" set, they land in slots 0 and 1.
        int curentSpriteIndex = 0;
        // Manual and automatic pauses share one badge.
        bool paused = manualPaused || autopaused;
        if (paused)
        {
            _icons[curentSpriteIndex].spriteName = AtlasManager.PausePicName;
            _icons[curentSpriteIndex].gameObject.SetActive(true);
            ++curentSpriteIndex;
        }
        if (overlimit)
        {
            _icons[curentSpriteIndex].spriteName = _overlimitSpriteName;
            _icons[curentSpriteIndex].gameObject.SetActive(true);
            ++curentSpriteIndex;
        }
        if (inQueue)
        {
            _icons[curentSpriteIndex].spriteName = AtlasManager.InQueuePicName;
            _icons[curentSpriteIndex].gameObject.SetActive(true);
            ++curentSpriteIndex;
        }
        // Hides every slot the cursor did not reach, clearing badges left from an earlier call.
        for (; curentSpriteIndex < _icons.Count; ++curentSpriteIndex)
        {
            _icons[curentSpriteIndex].gameObject.SetActive(false);
        }
        
        InitExpiration(buildingType);
    }

    public void Update()
    {
        UpdateExpirationLabel();
    }

    private void InitExpiration(EntityType buildingType)
    {
        // Stored before the null check so UpdateExpirationLabel still sees the current type when
        // no label is assigned.
        _buildingType = buildingType;

        if (_asteroidExpirationLabel == null)
        {
            return;
        }

        // An expiration time of 0 means the base does not expire, so no countdown is shown.
        if (_buildingType != EntityType.MainBuilding || AstroLords.Player.BaseView2.ShownBase.ExpirationTime == 0)
        {
            _asteroidExpirationLabel.gameObject.SetActive(false);
        }
        else
        {
            _asteroidExpirationLabel.gameObject.SetActive(true);
        }
    }

    private void UpdateExpirationLabel()
    {
        if (_buildingType != EntityType.MainBuilding || _asteroidExpirationLabel == null || AstroLords.Player.BaseView2.ShownBase == null)
        {
            return;
        }
        if (AstroLords.Player.BaseView2.ShownBase.ExpirationTime == 0)
        {
            return;
        }

        // Remaining time in server ticks. A negative value means the time has passed, and the
        // label still shows it.
        var leftTime = AstroLords.Player.BaseView2.ShownBase.ExpirationTime - AppGlobalVariables.ServerTick;
        // Example: with an interval of 100 and 150 ticks left, the label hides; once 99 ticks
        // remain, it appears.
        if (leftTime >= BasesConfig.Instance.LifetimeExpireUINotificationInAdvanceInterval)
        {
            _asteroidExpirationLabel.gameObject.SetActive(false);
            return;
        }

        _asteroidExpirationLabel.gameObject.SetActive(true);
        _asteroidExpirationLabel.text = leftTime.ToDayHourMinutesSecondsString(3);
    }
}
