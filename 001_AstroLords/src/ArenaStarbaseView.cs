using System.Collections.Generic;
using Zalderex.GameServices;
using Arena;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.GalaxiesMap;
using AstroLords.Natural;
using AstroLords.Player;
using AstroLords.UI;
using Assets.Scripts.AdditivePvpQuestPopup;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Client;
using Assets.Scripts.Common;
using Battle;
using GUITools;
using UnityEngine;

public class ArenaStarbaseView : MonoBehaviour
{
    /// <summary>
    /// Portal GameObjects;
    /// </summary>
    public List<GameObject> Portals;
    public static ArenaStarbaseView Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // Cleared so callers do not reach a destroyed view through the static field.
        Instance = null;
    }
}
