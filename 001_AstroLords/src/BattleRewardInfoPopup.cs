/*
 * Fills an end-of-battle summary popup from the battle's command data, then animates the general's
 * experience bar. Init applies experience for live battles and picks the ship or starbase icon. It
 * lists resource rewards, counts non-basic shots and lost minibots, and hands the pre-battle and
 * gained XP to InitXPAdding. That static method and UpdateXPAdding share static state: shown
 * level, animated XP, start XP and an in-progress flag. So one animation runs at a time for every
 * caller, and Update drives it each frame until the target is reached.
 */
using AstroLords.Base.Buildings;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Quests;
using Battle.Weapons;
using UnityEngine;
using AstroLords.Player;

public class BattleRewardInfoPopup : MonoBehaviour {
	/// <summary>
	/// Passed with a duration derived from the gained XP when the animated number is built in
	/// InitXPAdding.
	/// </summary>
	private const float AddXPSpeed = 0.5f;

    GameObject _detailsContent;
	[SerializeField]GameObject _countableRewardPrefab;
	[SerializeField]GameObject _countablesGrid;
	[SerializeField]GameObject _emptyRewardTip;
	[SerializeField]GameObject _victoryContent;
	[SerializeField]GameObject _defeatContent;

	[SerializeField]UISprite _shipIcon;
	[SerializeField]UISprite _generalIcon;
	[SerializeField]UILabel _generalName;
	[SerializeField]UILabel _generalLevel;
	[SerializeField]UILabel _gainedExp;
	[SerializeField]UISlider _prevExpBar;
	[SerializeField]UISlider _gainedExpBar;

	[SerializeField]UILabel _shootsCountLabel;

	[SerializeField]UILabel _minibotsLostLabel;

	[SerializeField]UIButtonMessage _detailsButton;
	[SerializeField]UIButtonMessage _closeButton;
	[SerializeField]UILabel _rewardTip;

    string _noTrofiesTip = "EMPTY_BATTLE_REWARD_TIP";
    string _missionBattleTip = "MISSION_BATTLE_REWARD_TIP";
    
    [SerializeField]
    private PlayAgainButtonView _playAgain;
    
    /// <summary>
    /// Static animation state is shared by every popup and by any external caller of InitXPAdding
    /// and UpdateXPAdding; a new InitXPAdding call restarts it for all of them.
    /// </summary>
    private static int _shownLevel = 0;
    private static IndissolubleNumber _shownXP = null;
    private static bool _XPAddinginProgress = false;
    private static long _startXP = 0;

    public void Init(Astrolords.Datatypes.CommandData playerData, bool isMissionBattle, bool isReplay) 
    {
        if (playerData == null) {
            return;
        }
        
        if (!isReplay)
        {
            // Experience is applied to the general only for live battles; replays leave it
            // untouched.
            GeneralController.AddExperianceFromEndOfFightCommand(playerData);
        }
        
        // Used only to show the play-again button: true for a live battle that is not a mission
        // battle.
        bool hasDetails = !isReplay && !isMissionBattle;
                     
        _rewardTip.text = AstroLordsLocalization.getValue(isMissionBattle ? _missionBattleTip : _noTrofiesTip);
        
        var isWin = playerData.GetBool("isWin");
		_defeatContent.SetActive(!isWin);
		_victoryContent.SetActive(isWin);
        
		ShipType shipType = ShipType.NONE;
		var battleGeneralId = playerData.GetInt("lordId");
		// An id of -1 means no general fought. The icon then comes from the player's base named in
		// the data, or a level 1 starbase picture when GetBaseIdByName returns -1.
		if (battleGeneralId != -1) 
        {
            shipType = PlayerModel.CurrPlayer.GetGeneralById(battleGeneralId).ship.shipType;
            AtlasManager.SetBigImageForShip(shipType, _shipIcon);
        }
        else
        {
            var baseName = playerData.ContainsKey("baseName") ? playerData.GetString("baseName") : string.Empty;
            var baseId = PlayerModel.CurrPlayer.GetBaseIdByName(baseName);
            if (baseId == -1)
            {
                _shipIcon.spriteName = AtlasManager.GetBuildingPictureName(EntityType.Starbase, 1);
            }
            else
            {
                var starbase = PlayerModel.CurrPlayer.GetBaseModel(baseId).Starbase;
                _shipIcon.spriteName = AtlasManager.GetBuildingPictureName(starbase.BuildingType, starbase.Level);
            }
        }
       
		_shipIcon.MakePixelPerfect();

		EntityType generalType = Entity.NameToEntityType(playerData.GetString("lordType"));
		_generalIcon.spriteName = AtlasManager.GetLordIcon(generalType);
		_generalName.text = playerData.GetStringOrEmpty("lordName");

        // This text is replaced: InitXPAdding shows the label with "0", and UpdateXPAdding
        // rewrites it with the counted XP.
        _gainedExp.text = ((int)playerData.GetFloat("exp")).ToString() + " EXP";
        _gainedExp.gameObject.SetActive(false);

	    var currentXP = playerData.ContainsKey("currentExp") ? playerData.GetFloat("currentExp") : 0.0f; // NOTE: this value already add summ of received exp
	    var gainedXP = playerData.GetFloat("exp");    
	    // Start XP is the post-battle value minus the gain. For example, currentExp 1200 and exp
	    // 200 give a start of 1000 and a gain of 200; the casts to long drop fractions.
	    InitXPAdding((long)(currentXP - gainedXP), (long)gainedXP, _generalLevel, _prevExpBar, _gainedExpBar, _gainedExp);

		// Removes entries from an earlier Init so repeated calls don't stack reward rows.
		foreach (Transform c in _countablesGrid.transform) {
			c.gameObject.SetActive(true);
			UnityEngine.Object.Destroy(c.gameObject);
		}

		var container = new EntityContainer(playerData.GetCommandData("resources"));

		// The empty-reward tip appears only when the resources container has no quantities.
		_emptyRewardTip.SetActive(container.Quantities.Count == 0);

		foreach (var rewardType in container.Quantities.Keys) {
			GameObject countable = NGUITools.AddChild(_countablesGrid, _countableRewardPrefab, false);
			countable.SetActive(true);
			var rewardView = countable.GetComponent<RewardItemView>();
			rewardView.ShowEnumerableReward(rewardType, container.GetQuantityInEntityType(rewardType));
		}
		// Asks the NGUI grid to lay out the newly added children.
		_countablesGrid.GetComponent<UIGrid>().repositionNow = true;

		var weapons = new WeaponContainer(playerData);
		int shootsCount = 0;
		// Counts only shells outside the Basic sector. For example, 40 basic shots plus 3 and 2
		// shots of other shells show 5.
		foreach (var weaponPair in weapons.UsedAmmo) {
			if (ShellConfig.GetShellSector(weaponPair.Key) != WeaponSector.Basic) {
				shootsCount += weaponPair.Value;
			}
		}
		
		_shootsCountLabel.text = shootsCount.ToString();

		var minibotsLost = playerData.GetInt("minibots");
		_minibotsLostLabel.text = minibotsLost.ToString();

		//buttons
		_detailsButton.target = transform.parent.gameObject;
		// Both buttons send their messages to the parent object, not to this popup.
		_closeButton.target = transform.parent.gameObject;
        
        // The null check allows prefabs without a play-again button.
        if (_playAgain != null)
        {
            _playAgain.gameObject.SetActive(hasDetails);
        }
	}

    /**
     * <summary>Init XP adding animation</summary>
     * @param startXP -- XP before fight
     * @param gainedXP -- gained XP
     * @param capLevel -- label to display player level
     * @param prevExpBar -- slider bar with fill progress of prev level XP bar
     * @param currExpBar -- slider bar with fill progress of curr level XP bar
     * @param gainedExp -- label with gained XP during battle  
     */
    public static void InitXPAdding(long startXP, long gainedXP, UILabel capLevel, UISlider prevExpBar, UISlider currExpBar, UILabel gainedExp)
    {        
        // The level search always starts at 1 and walks up until the next level's total
        // requirement exceeds startXP, stopping at MaxLevel.
        _shownLevel = 1;
        
        _startXP = startXP; 
        // Clamps the gain so the animation never passes the max level's total. For example, a max
        // of 10000, a start of 9800 and a gain of 500 become a gain of 200.
        gainedXP = (long)Mathf.Min(gainedXP, ConfigLord.LevelDictionary[ConfigLord.MaxLevel].Requirements.TotalExperience - startXP);

        while (ConfigLord.LevelDictionary[_shownLevel + 1].Requirements.TotalExperience <= startXP)
        {
            _shownLevel++;
            if (_shownLevel >= ConfigLord.MaxLevel) break;
        }
        
        // Duration grows with the gain, so 300 XP gives 150. Together with AddXPSpeed it sets how
        // the number moves from startXP to the target.
        float duration = gainedXP / 2f;
        _shownXP = new IndissolubleNumber(AddXPSpeed, (float)startXP, duration);
        _shownXP.SetTargetValue(startXP + gainedXP, false);
        // A zero gain leaves the animation off, so UpdateXPAdding returns at once and the label
        // stays "0".
        _XPAddinginProgress = gainedXP > 0;
       
        capLevel.text = _shownLevel.ToString();
        // The previous bar keeps the pre-battle fill while the current bar follows the animated
        // value.
        prevExpBar.sliderValue = GetSliderValue(_shownLevel, startXP);
        currExpBar.sliderValue = GetSliderValue(_shownLevel, _shownXP.IntValue);
        
        gainedExp.gameObject.SetActive(true);
        gainedExp.text = "0";
    }
    
    /**
     * <summary>Update XP adding to player level animation in battle GUI</summary>
     * @param prevExpBar -- slider bar with fill progress of prev level XP bar
     * @param currExpBar -- slider bar with fill progress of curr level XP bar
     * @param gainedExp -- label with gained XP during battle
     * @param generalLevel - label with general current level
     */
    public static void UpdateXPAdding(UISlider prevExpBar, UISlider currExpBar, UILabel gainedExp, UILabel generalLevel)
    {
        if (! _XPAddinginProgress) return;
        
        // Advances the animated value before levels and bars are recomputed from it.
        _shownXP.Update();
        
        // ContainsKey guards the indexer at the last configured level. The loop raises the shown
        // level once per crossed threshold and empties the previous bar, because its fill belonged
        // to the old level.
        if (ConfigLord.LevelDictionary.ContainsKey(_shownLevel + 1))
        {
             while (ConfigLord.LevelDictionary[_shownLevel + 1].Requirements.TotalExperience <= _shownXP.IntValue)
             {
                _shownLevel++;
                generalLevel.text = _shownLevel.ToString();
                prevExpBar.sliderValue = 0;
                 
                 if (!ConfigLord.LevelDictionary.ContainsKey(_shownLevel + 1)) break;
             }
        }

        if (currExpBar != null)
        {
            currExpBar.sliderValue = GetSliderValue(_shownLevel, _shownXP.IntValue);        
        }

        // The animation is marked finished only here, when the label exists and the animated value
        // reaches its integer target; the punch scale then bounces the label.
        if (gainedExp != null)
        {
            gainedExp.text = (_shownXP.IntValue - _startXP).ToString() + " EXP";

            if (_shownXP.IntValue == _shownXP.IntTargetValue)
            {
                 _XPAddinginProgress = false;
                 iTween.PunchScale(gainedExp.gameObject, new Vector3(40, 30, 0), 1);  
            }
        }
    }

    /**
     * <summary>Get value for slider control fillvalue</summary>
     * @param level -- current level 
     * @param XP -- current XP
     * return value is in 0..1 range   
     */
    private static float GetSliderValue(int level, long XP)
    {
        // Fill is the progress between this level's total and the next one's. For example, totals
        // 1000 and 1500 with 1250 XP give 0.5; at MaxLevel the next total is int.MaxValue, so the
        // bar stays near 0.
        var prevLevelReguiments = ConfigLord.LevelDictionary[level].Requirements;
        var nextLevelExperience = level < ConfigLord.MaxLevel ? ConfigLord.LevelDictionary[level + 1].Requirements.TotalExperience : int.MaxValue;
        return (float)(XP - prevLevelReguiments.TotalExperience) / (float)(nextLevelExperience - prevLevelReguiments.TotalExperience);
    }
    
    private void Update()
    {
        // Runs the shared XP animation with this popup's widgets every frame.
        UpdateXPAdding(_prevExpBar, _gainedExpBar, _gainedExp, _generalLevel);
    }
}
