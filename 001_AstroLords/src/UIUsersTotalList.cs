/*
 * Shows one team's total frags, recounted every frame from all ships in the current battle, dead
 * or alive, and tints its panel with the team colour.
 */
using UnityEngine;

using Battle;
using StatisticsInfo = Assets.Scripts.GameServer.StatisticsInfo;
using Assets.Scripts.AstroLords.Config;

public class UIUsersTotalList : MonoBehaviour 
{
    [SerializeField]
    private UILabel _totalFragsCount;
    [SerializeField]
    private UISprite _panel;
    public AppGlobalConstants.UserTeam _team;
    
    private void Awake()
    {
        _totalFragsCount.text = "0";
    }

    private void Start()
    {
        if(_panel != null)
        {
            _panel.color = AppGlobalConstants.GetTeamColor(_team);
        }
    }

	private void Update()
    {
		int total = 0;

        // With no battle running the label keeps its last value, which is "0" until the first
        // count.
        if(BattleInstance.Instance == null)
        {
            return;
        }

        foreach (ShipBase ship in BattleInstance.Instance.shipManager.ShipsDeadAndAlive)
        {
            if (ship.UserTeam == _team)
            {
                total += ship.FragsCount;
            }
        }

        _totalFragsCount.text = total.ToString();
	}
}
