/*
 * Toggles two object lists depending on whether a given player id belongs to the current player:
 * the first list is shown for the current player, the second for anyone else. When
 * _enableForShownPlayerIsCurr is set, the component follows the player whose base BaseView2 shows
 * and runs again on each shown-base change.
 */
using System.Collections.Generic;
using AstroLords.Player;
using UnityEngine;

public class EnableForCurrPlayer : MonoBehaviour 
{
    [SerializeField] List<GameObject> _enableOnCurrPlayer;
    [SerializeField] List<GameObject> _enableOnOtherPlayer;
    [SerializeField] bool _enableForShownPlayerIsCurr;
    
    public void UpdateView(long playerId)
    {
        bool enabled = AstroLords.Player.PlayerModel.CurrPlayer.Id == playerId;

        EnableList(_enableOnCurrPlayer, enabled);
        EnableList(_enableOnOtherPlayer, !enabled);
    }

    void EnableList(List<GameObject> list, bool enabled)
    {
        if (list != null)
        {
            foreach (GameObject gameObject in list)
            {
                gameObject.SetActive(enabled);
            }
        }
    }

    void OnEnable()
    {
        if (_enableForShownPlayerIsCurr)
        {
            BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanges;
        }

        // Runs even without the subscription, so the lists reflect the shown player on each
        // enable.
        OnShownBaseChanges();//обрабатываем мимикрию
    }

    void OnDisable()
    {
        if (_enableForShownPlayerIsCurr)
        {
            BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanges;      
        }
    }

    private void OnShownBaseChanges()
    {
        UpdateView(BaseView2.ShownPlayer.Id);
    }
}
