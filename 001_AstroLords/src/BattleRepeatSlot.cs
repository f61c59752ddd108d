/*
 * Shows one battle replay row: win or defeat icon, title, date, index, save or delete button, and
 * both teams' ships. Build fills everything from a RepeatInfo. The Play and Results buttons send
 * requests through BattleRepeatController and show waiting arrows until the reply arrives. Whether
 * ship losses are shown depends on the replay's spoiled state in BattleRepliesPopupView. Revealing
 * it rebuilds the row so the team views redraw with losses.
 */
using AstroLords.Domain.Artefacts;
using Astrolords.Datatypes;
using Astrolords.Enums;
using Astrolords.Expressions;
using AstroLords.Beans;
using AstroLords.Domain;
using AstroLords.Domain.Battles;
using AstroLords.Domain.Charts;
using AstroLords.Domain.Clans;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Fractions;
using AstroLords.Domain.Government;
using AstroLords.Domain.LoadingScreen;
using AstroLords.Domain.Modifiers;
using AstroLords.Domain.Payment;
using AstroLords.Domain.Planets;
using AstroLords.Domain.Plugins;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Tutorial;
using AstroLords.Domain.UI;
using AstroLords.Domain.Ui;
using AstroLords.Domain.Research;
using AstroLords.Scripts.Domain.Battles.BattleLogic;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using AstroLords.Tutorial;
using System.Collections.Generic;
using UnityEngine;


public class BattleRepeatSlot : MonoBehaviour
{
    [SerializeField]
    private UISprite _victorySprite;
    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _date;
    [SerializeField]
    private UIButtonTween _tween;

    [SerializeField]
    private UILabel _id;
    [SerializeField]
    private GameObject _saveButton;
    [SerializeField]
    private GameObject _deleteButton;
    [SerializeField]
    private UITable _buttonsTable;

    [SerializeField]
    private List<WaitingArrowWithBlackout> _resultsWaitings;

    [SerializeField]
    private List<WaitingArrowWithBlackout> _playWaitings;

    [SerializeField]
    private GameObject _spoilerAlert;

    [SerializeField]
    private ReplayTeamView _redTeam;
    [SerializeField]
    private ReplayTeamView _blueTeam;

    /// <summary>
    /// Whether the expand tween is currently played forward; TweenSlot flips it.
    /// </summary>
    private bool _open = false;
    private RepeatInfo _data;
    private int _ind;

    private RepeatsType _type = RepeatsType.Saved;
    /// <summary>
    /// Can be called again with the same data, as OnSpoilReplayClicked does, to redraw the row
    /// after the spoiled state changes.
    /// </summary>
    public void Build(RepeatInfo data, RepeatsType type, int id = 0)
    {
        _type = type;
        _data = data;
        _ind = id;

        if (data.isWin)
        {
            _victorySprite.spriteName = "win-mission";
        }
        else
        {
            _victorySprite.spriteName = "defeat-mission";
        }
        _victorySprite.MakePixelPerfect();

        // With no preset, the title comes from "ARENA_BATTLE_RESULT_" plus the battle type. With a
        // preset, it comes from the preset plus "_TITLE". The replay's own name is added after a
        // space in both cases.
        if (string.IsNullOrEmpty(data.preset))
        {
            _name.text = AstroLordsLocalization.getValue("ARENA_BATTLE_RESULT_" + data.type)
                        + " " + data.name;
        }
        else
        {
            _name.text = AstroLordsLocalization.getValue(data.preset + "_TITLE")
                        + " " + data.name;
        }

        if (_id != null)
        {
            _id.text = id.ToString() + ".";
        }

        _date.text = data.dateFormatted;
        UpdateSpoilerAlert();

        if (_tween != null)
        {
            var tutorialControl = _tween.GetComponent<AstroLords.Tutorial.TutorialControl>();
            if (tutorialControl != null)
            {
                // Gives the tutorial hook a name such as "WIN" or "LOSE", a space, then the type's
                // text.
                tutorialControl.Name = (data.isWin ? "WIN" : "LOSE") + " " + data.type.ToString();
            }
        }

        // The two buttons are exclusive. Delete appears only for the viewer's own saved replays,
        // and Save appears everywhere else.
        _saveButton.SetActive(!OwnSavedReplayShown);
        _deleteButton.SetActive(OwnSavedReplayShown);

        if (_buttonsTable != null)
        {
            // The layout is updated after a short delay through MonoBehaviourInstance, once the
            // button visibility above has changed.
            MonoBehaviourInstance.RepositionAfterSmallDelay(_buttonsTable);
        }

        var redShips = new List<RepeatInfo.Ship>();
        var blueShips = new List<RepeatInfo.Ship>();
        // Ships with TeamName "RED" go to the red team. Any other team name counts as blue.
        foreach (var ship in data.Ships)
        {
            if (ship.TeamName == "RED")
            {
                redShips.Add(ship);
            }
            else
            {
                blueShips.Add(ship);
            }
        }

        var spoiled = BattleRepliesPopupView.Instance.GetReplaySpoiled(_data.id);
        _redTeam.Show(redShips, spoiled);
        _blueTeam.Show(blueShips, spoiled);
    }

    /// <summary>
    /// True only when the profile on screen belongs to the current player and the list type is
    /// Saved.
    /// </summary>
    private bool OwnSavedReplayShown
    {
        get { return ProfileView2.ShownPlayer == AstroLords.Player.PlayerModel.CurrPlayerName && _type == RepeatsType.Saved; }
    }

    /// <summary>
    /// Sends the delete request only after the user confirms. It passes null as the callback.
    /// </summary>
    public void OnDeleteClick()
    {
        ConfirmationPopup.Show((confirmed) =>
        {
            if (!confirmed)
            {
                return;
            }
            ProfileController2.SendDeleteBattleRepeat(_data, null);
        }, AstroLordsLocalization.getValue("PROFILE_DELETE_TITLE"));
    }

    public void OnSaveClick()
    {
        OnSaveRepeatPressed(_data.id);
    }

    /// <summary>
    /// Asks for a name and ignores an empty one. If the server answers BATTLE_REPEAT_LIMIT, it
    /// offers the replay-limit premium service and also shows the error as an alert. Buying the
    /// service re-sends the same save with a null callback.
    /// </summary>
    public static void OnSaveRepeatPressed(string battleId)
    {
        InputStringPopup.Show(
            (name) =>
            {
                if (!string.IsNullOrEmpty(name))
                {
                    ProfileController2.SendSaveBattleReplay(battleId, name, (success, error) =>
                    {
                        if (error == "BATTLE_REPEAT_LIMIT")
                        {
                            AstroLords.Premium.PremiumServicesView.ShowBuyServiceProposition(string.Empty,
                                AstroLords.Premium.PremiumServicesConfig.IncreasingReplayLimit,
                                (boughtSuccessfully) =>
                                {
                                    if (boughtSuccessfully)
                                    {
                                        ProfileController2.SendSaveBattleReplay(battleId, name, null);
                                    }
                                });
                            PopUpController.Instance.showAlertWithMessageKey(error);
                        }
                    });
                }
            },
            AstroLordsLocalization.getValue("SAVE_REPLAY_QUESTION"),
            AstroLordsLocalization.getValue("YOU_CAN_TYPE_HERE"));
    }

    /// <summary>
    /// An open slot always closes, whatever forward is. A closed slot opens only when forward is
    /// true.
    /// </summary>
    public void TweenSlot(bool forward)
    {
        if (_open)
        {
            _tween.playDirection = AnimationOrTween.Direction.Reverse;
            _tween.Play(true);
            _open = false;
        }
        else if (forward)
        {
            _tween.playDirection = AnimationOrTween.Direction.Forward;
            _tween.Play(true);
            _open = true;
        }
    }

    /// <summary>
    /// Shows every play waiting arrow before sending the request. PlayButtonRepeatResponce hides
    /// them again.
    /// </summary>
    public void OnPlayPressed()
    {
        foreach (var item in _playWaitings)
        {
            item.ShowWaiting();
        }
        var sent = Battle.BattleRepeatController.Instance.PlayBattleRepeatRequest(_data.id, BattleVisualizationConfig.GetDecorationsByBattlePreset(_data.preset),
                                                                (success) => PlayButtonRepeatResponce(success));
    }

    /// <summary>
    /// Hides the arrows whatever the outcome. Only on success does it ask ProfileController2 to
    /// reopen the replays of the shown profile.
    /// </summary>
    private void PlayButtonRepeatResponce(bool success)
    {
        foreach (var item in _playWaitings)
        {
            item.Hide();
        }

        if (!success)
        {
            return;
        }
        ProfileController2.OpenRepaysWhenPossible(ProfileView2.ShownPlayer);
    }

    /// <summary>
    /// The results reply is only used to hide the waiting arrows it showed.
    /// </summary>
    public void OnResultsPressed()
    {
        foreach (var item in _resultsWaitings)
        {
            item.ShowWaiting();
        }
        Battle.BattleRepeatController.Instance.WatchBattleResultsRequest(_data.id,
           BattleVisualizationConfig.GetDecorationsByBattlePreset(_data.preset),
           (responce, request) => WatchBattleResultsResponse(responce, request));
    }

    private void WatchBattleResultsResponse(CommandData responce, CommandData request)
    {
        foreach (var item in _resultsWaitings)
        {
            item.Hide();
        }
    }

    /// <summary>
    /// Does nothing before Build has set _data or when no alert object is assigned. Otherwise the
    /// alert stays visible until the replay is marked spoiled.
    /// </summary>
    private void UpdateSpoilerAlert()
    {
        if (_data == null || _spoilerAlert == null) { return; }

        _spoilerAlert.SetActive(!BattleRepliesPopupView.Instance.GetReplaySpoiled(_data.id));
    }

    /// <summary>
    /// Marks the replay spoiled and rebuilds the row, so the team views now show destroyed ships.
    /// </summary>
    public void OnSpoilReplayClicked()
    {
        BattleRepliesPopupView.Instance.SetReplaySpoiled(_data.id);
        UpdateSpoilerAlert();
        Build(_data, _type, _ind);
    }
}
