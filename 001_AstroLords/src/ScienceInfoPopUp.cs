/*
 * Fills in a science detail popup whenever its ScienceInfo data changes. DataHasChanged passes the
 * data on, then picks the footer variant from stateByScience, sizes the background by level, and
 * fills the three requirement label groups. A debug learn button appears for client roles at or
 * above SUPPORTER and sends a debug learn request that closes the popup.
 */
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class ScienceInfoPopUp : BaseRecursiveDataTypeObserverBehaviour<ScienceInfo> {

    const float NO_FOOTER_SCALE = 406f;
    const float WITH_FOOTER_SCALE = 550f;

	[SerializeField] private GameObject _objFooterNeeds;
	[SerializeField] private GameObject _objFooterInProgress;
	[SerializeField] private GameObject _objFooterPaused;
	[SerializeField] private GameObject _objFooterNeedsWithoutQueue;
	[SerializeField] private GameObject _objFooterNeedsWithoutStart;
    [SerializeField] private GameObject _objFooterActivated;
    [SerializeField] private GameObject _objNextLevelInfo;
    [SerializeField] private GameObject _objMaxLevelReached;
    [SerializeField] private Transform _background;

	ScienceModel _model;
    [SerializeField] GameObject _debugLearn = null;

    public override void Init() {
        base.Init();
		_model = getModel<ScienceModel>();
    }

    public override void Dealloc() {
		_model = null;
		base.Dealloc();
    }

    protected override void DataHasChanged(string key, ScienceInfo data) {
		SetValueToListener(data, gameObject);

		base.DataHasChanged(key, data);

		// These steps run after the base update, so they act on the data the base class has
		// already applied.
		CheckFooter(data);
		handleRequirementScience(data);
		handleRequirementSciencePoints(data);
		handleRequirementDeuterium(data);
	}

	/// <summary>
	/// Each footer object matches one state. For COMPLETED, InQueue and ACTIVATED states none of
	/// the six footers is shown.
	/// </summary>
	private void CheckFooter(ScienceInfo data) {
		ScienceState state = stateByScience(data);
		_objFooterNeeds.SetActive(state == ScienceState.Start);
		_objFooterNeedsWithoutQueue.SetActive(state == ScienceState.StartWithoutQueue);
		_objFooterInProgress.SetActive(state == ScienceState.PROGRESSING);
		_objFooterPaused.SetActive(state == ScienceState.SUSPENDED);
		_objFooterNeedsWithoutStart.SetActive(state == ScienceState.Blocked);
        _objNextLevelInfo.SetActive((data.level < data.maxLevel));
        _objMaxLevelReached.SetActive(data.level == data.maxLevel);
        _objFooterActivated.SetActive(state == ScienceState.IsDisabled);
        // At max level the background uses the shorter 406 height, otherwise 550.
        if (data.level == data.maxLevel)
		{
			GameObjectUtils.setYScale(_background, NO_FOOTER_SCALE);
		}
		else
		{
			GameObjectUtils.setYScale(_background, WITH_FOOTER_SCALE);
		}
        bool debugActivate = false;
        if (AppGlobalVariables.ClientRole >= ClientRoleType.SUPPORTER)
        {
            debugActivate = true;
            if (state == ScienceState.ACTIVATED) {
                debugActivate = false;
            }
        }
        _debugLearn.SetActive(debugActivate);
    }

    /// <summary>
    /// The checks run in priority order, so a studied science reports PROGRESSING even if its links
    /// are closed. A startable science becomes StartWithoutQueue when nothing is being studied or
    /// the queue has reached maxCountQueue from the science config, and Start otherwise.
    /// </summary>
    public static ScienceState stateByScience(ScienceInfo data)
    {
        if (data.IsStudied)
        {
            return ScienceState.PROGRESSING;
        }
        if (!data.isLinkOpen || data.isExpensive)
        {
            return ScienceState.Blocked;
        }
        if (!data.isActivated)
        {
            return ScienceState.IsDisabled;
        }
        if (data.state == ScienceState.COMPLETED)
        {
            return ScienceState.COMPLETED;
        }
        if (data.state == ScienceState.PROGRESSING)
        {
            return ScienceState.PROGRESSING;
        }
        if (data.IsInQueue)
        {
            return ScienceState.InQueue;
        }
        if (data.state == ScienceState.SUSPENDED)
        {
            return ScienceState.SUSPENDED;
        }
        if (data.isClosed)
        {
            return ScienceState.ACTIVATED;
        }
        if (AstroLords.Services.ScienceService.instance.Storage.studiedScience == null || AstroLords.Services.ScienceService.instance.Storage.studiedQueue.Count >= AstroLords.Configs.ConfigController.Instance.getConfig<ScienceConfig>().maxCountQueue)
        {
            return ScienceState.StartWithoutQueue;
        }
        return ScienceState.Start;
    }

	
	void handleRequirementScience(ScienceInfo data) {
		handleLabels("1-label_group_needs", data.isLinkExistByIndex(0), requirementNameByIndex(0, data));
		handleLabels("4-label_group_needs", data.isLinkExistByIndex(1), requirementNameByIndex(1, data));
	}

	
	/// <summary>
	/// Builds the localized prefix, then a color chosen by whether that link is open, then the
	/// requirement's title with its level. It returns an empty string when the link does not exist.
	/// </summary>
	string requirementNameByIndex(int index, ScienceInfo data) {
		if (!data.isLinkExistByIndex(index)) {
			return string.Empty;
		}
		string requirementString = AstroLordsLocalization.getValue("SCIENCE_REQUIREMENT");
		requirementString += data.isLinkOpenByIndex(index) ? TextColorsConstants.kStabilizedText : TextColorsConstants.kWarningText;
		requirementString += data.showedNextLevelConfig.requirements[index].GetLocalizedTitleWithLevel();
		return requirementString;
	}
	
	void handleRequirementSciencePoints(ScienceInfo data) {
	    handleLabels("2-label_group_needs", (data.currentLevelConfig.skillPoints > 0), data.currentLevelConfig.skillPoints.ToString());
	}
	
	void handleRequirementDeuterium(ScienceInfo data) {
        // A science that is not activated shows its showed-current level config, while an
        // activated one shows its current level config.
        AstroLords.Domain.ScienceLevelConfigInfo levelConfig = !data.isActivated ? data.showedCurrentLevelConfig : data.currentLevelConfig;
	    handleLabels("3-label_group_needs", (levelConfig.deuterium > 0), levelConfig.deuterium.ToString());
	}
	
	/// <summary>
	/// Finds every descendant with that name, toggles them all, and collects their labels. Label
	/// text is written only when the group is enabled.
	/// </summary>
	void handleLabels(string childsName, bool isEnable, string value) {
		GameObject[] childs = GameObjectUtils.recursiveChildsByName(gameObject, childsName, true);
		var labels = new System.Collections.Generic.List<UILabel>();
		foreach (GameObject child in childs) {
			child.SetActive(isEnable);
			labels.AddRange(child.GetComponentsInChildren<UILabel>());
		}
		if (!isEnable) {
			return;
		}
		foreach (UILabel label in labels) {
			label.text = value;
		}
	}

    public void OnDebugLearnPressed() {
        AstroLords.Services.ScienceService.instance.SendDebugLearn(GetData.name, (success) => {
            PopUpController.Instance.closePopup();
        } );
    }
}
