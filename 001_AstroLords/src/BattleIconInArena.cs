using System;
using AstroLords.UI;
using Zalderex.GameServices;
using Arena;
using Arena.UI;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Client;
using Assets.Scripts.Common;
using Assets.Scripts.Iap;
using Battle;
using GUITools.UI;
using UnityEngine;

public class BattleIconInArena : BasicIconInArena
{
    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private GameObject _dreadnoughtParent;

    [SerializeField]
    private UILabel _levelLabel;

    [SerializeField]
    private UILabel _expireLabel;

    [SerializeField]
    private UISprite _tritiumObject;

    public bool isTritiy;

	const float FrustrumToObjectHeightRation = 750f;
	private float initHeightAtDist;

    public bool isBoss;
    public int level;
    private PresetBattleModel _data;
    private int _index;
    private long _prevShownTime;

    public string BattleId
    {
        get { return _data.ExistingId; }
    }

    private long ServerEndTime
    {
        get { return _data.EndTime; }
    }

    private void Start()
    {
        _tritiumObject.alpha = 0.8f;
        _commonObject.alpha = 0.8f;
    }

    protected override void Update()
    {
        if (Camera.main == null)
        {
            return;
        }
        base.Update();
        UpdateExpiration();
    }

    private void UpdateExpiration()
    {
        if (_data == null)
        {
            return;
        }
        // Int64.MaxValue marks a battle without expiry.
        if (ServerEndTime == Int64.MaxValue)
        {
            _expireLabel.text = "never";
        }
        else
        {
            long timeLeft = ServerEndTime - AppGlobalVariables.ServerTick;
            // The label is redrawn at most once per 1000 ticks of countdown, or when nothing has
            // been shown yet.
            if ((_prevShownTime - timeLeft > 1000L) || (_prevShownTime == 0L))
            {
                _expireLabel.text = ClassExtensions.ToDayHourMinutesSecondsString(timeLeft, 3);
                _prevShownTime = timeLeft;
            }
            // Once expired, the icon is hidden and its portal switched off every frame until new
            // data arrives.
            if (timeLeft < 0)
            {
                ArenaButtons.Instance.HideBattlePreset(_data.ExistingId);
                ArenaButtons.Instance.DisablePortal(_index);
            }
        }
    }

    public void SetData(PresetBattleModel data, int index)
    {
        // MaxValue makes the first difference negative, so the next redraw waits for the zero
        // check to fail; the label refreshes only after a full 1000-tick drop.
        _prevShownTime = long.MaxValue;

        _worldPos = ArenaButtons.GetBattleIconPosition(index);

        // With null data only the position is updated and the previous battle stays bound.
        if (data == null)
        {
            return;
        }

        _data = data;
        _index = index;

		isTritiy = data.Bet.ContainsEntityType(EntityType.Tritium) || data.Reward.ContainsEntityType(EntityType.Tritium);        
        isBoss = data.Type == BattleType.BossFight;
        level = data.LevelEnemy;

        _tritiumObject.gameObject.SetActive(isTritiy);
        _commonObject.gameObject.SetActive(!isTritiy);

        _levelLabel.text = level.ToString();

        if (data.Type == BattleType.Quest)
        {
            _icon.spriteName = ConfigGeneralVisualization.Instance.GetQuestBattleIco(data.BattlePresetType);
            _icon.color = Color.white;
            _icon.transform.localScale = new Vector3(40f, 33f, 1);
        }
        else
        {
            ShipType shipType = ShipType.NONE;
            if (isBoss)
            {
                // Boss level doubles as the key into the boss config; a missing level throws.
                shipType = ConfigBoss.BossDictionary[level].TypeShip;
            }
            AtlasManager.SetPresetBattleIcon(_icon, shipType);
        }

        ArenaButtons.Instance.EnablePortal(index, isTritiy);

        if (_dreadnoughtParent != null)
        {
            bool showDreadnoughtLogo = false;
            // The dreadnought logo shows when the preset has a visualization that does not ban
            // USER_SHIP_0.
            if (!string.IsNullOrEmpty(data.BattlePresetType)
                && BattleVisualizationConfig.Instance.GetBattleVisualization(data.BattlePresetType) != null
                && !BattleVisualizationConfig.Instance.GetBattleVisualization(data.BattlePresetType).BannedShips.Contains(ShipType.USER_SHIP_0))
            {
                showDreadnoughtLogo = true;
            }

            _dreadnoughtParent.SetActive(showDreadnoughtLogo);
        }

        var tutorial = GetComponent<TutorialControl>();
        if (tutorial != null)
        {
            tutorial.Name = data.Type.ToString();
        }
    }


    public void OnClick()
    {
        ArenaButtons.OnSomeBattleClick(_data);
    }

    protected override void OnMouseEnter()
    {
        base.OnMouseEnter();
        _tritiumObject.color = Color.green;
    }

    protected override void OnMouseExit()
    {
        base.OnMouseExit();
        _tritiumObject.color = new Color(0, 180f / 255f, 0);
    }
}
