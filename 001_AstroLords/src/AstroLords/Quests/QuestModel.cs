/*
 * Holds one quest's client state, built either from a server command record or as an archived
 * summary that keeps only name, status and claimed/failed tallies. Update copies the scalar
 * fields, rebuilds DataCells as a fresh dictionary, derives the reward, the expiry, the numbered
 * progress bars and an optional failing bar, and reports whether anything observable changed;
 * ApplyCommandData notifies observers only in that case. An Id of -1 marks the archived form, and
 * ClaimedCount and FailedCount then read the stored tallies instead of deriving 0 or 1 from
 * Status. Config, view config and localized texts are looked up by Name on every access rather
 * than cached.
 */
using System.Collections.Generic;

namespace AstroLords.Quests {
public class QuestModel : Observers.Observable, IQuestModelControllable {

    /// <summary>
    /// Data cell whose value, a nested command record, is appended to the config rewards in Update.
    /// </summary>
    private const string DynamicRewardDataCellName = "DYNAMIC_REWARD";

    /// <summary>
    /// Tallies read only while archived (Id -1); Archieve seeds them from the final status and the
    /// Inc methods add to them.
    /// </summary>
    private int _claimedCount;
    public int _failedCount;

    /// <summary>
    /// Parallel lists indexed by progress bar number, so index i in all four describes the same
    /// bar; Update refills them together and ProgressbarsCount gives their length.
    /// </summary>
    private List<int> _progressbarValues;
    private List<int> _progressbarMaxValues;
    private List<EntityType> _progressbarTypes;
    private List<string> _progressbarTitles;

    /// <summary>
    /// Stays null for archived quests and for server quests whose records never carried a data
    /// section, so readers such as BattlePreset check for null first.
    /// </summary>
    public Dictionary<string, object> DataCells; // При изменении данный объект создается по-новой. 

    private QuestReward _reward;

    // конструктор для квеста, который с сервера.
    public QuestModel(Astrolords.Datatypes.CommandData questData) {
        // The change flag Update returns is discarded here and no observers are notified.
        Update(questData);
    }

    // конструктор для архивного квеста.
    public QuestModel(string questName, int claimedCount, int failedCount, Quests.QuestStatus status) {
        Status = status;
        Name = questName;
        _claimedCount = claimedCount;
        _failedCount = failedCount;
        // InitArchieve sets Id to -1, which makes the counts below return the tallies passed in.
        InitArchieve();
    }

    void IQuestModelControllable.ApplyCommandData(Astrolords.Datatypes.CommandData questData) {
        // Viewed is not part of Update's change check, so a record that differs only in its viewed
        // flag stores it without notifying.
        if (Update(questData)) {
            NotifyObservers();
        }
    }

    void IQuestModelControllable.ChangeStatus(Quests.QuestStatus status) {
        Status = status;
        NotifyObservers();
    }

    void IQuestModelControllable.SetViewed() {
        Viewed = true;
        NotifyObservers();
    }

    public long Id { get; private set; }

    public string Name { get; private set; }

    /// <summary>
    /// Example: a live quest in Claimed gives 1 and in any other status 0; an archived quest with a
    /// tally of 3 gives 3.
    /// </summary>
    public int ClaimedCount { get { return Id != -1 ? (Status == QuestStatus.Claimed ? 1 : 0) : _claimedCount; } }

    public int FailedCount { get { return Id != -1 ? (Status == QuestStatus.Failed ? 1 : 0) : _failedCount; } }

    public QuestStatus Status { get; private set; }
    /// <summary>
    /// Completed counts as finished but is still Viewable, since Viewable excludes only Claimed and
    /// Failed.
    /// </summary>
    public bool IsFinished { get { return Status == QuestStatus.Claimed || Status == QuestStatus.Failed || Status == QuestStatus.Completed; } }
    public bool Viewable { get { return Status != QuestStatus.Claimed && Status != QuestStatus.Failed; } }

    public bool Viewed { get; private set; }

    public bool IsOffer { get { return ConfigOfferwall.Instance.IsOffer(Name); } }

    public long StartTime { get; private set; } // Starting time. Server time.

    public bool TimeCapped { get; private set; } // Whether time of the quest is limited
    public long ExpirationTime { get; private set; }
    
    public int ProgressbarsCount { get; private set; }

    public int GetProgressbarValue(int i) {
        return _progressbarValues[i];
    }
    
    public int GetProgressbarMaxValue(int i) {
        return _progressbarMaxValues[i];
    }
    
    public EntityType GetProgressbarEntity(int i) {
        return _progressbarTypes[i];
    }
    
    public string GetProgressbarTitle(int i) {
        return _progressbarTitles[i];
    }

    public bool HasFailingProgressbar { get; private set; }

    public int FailingProgressbarValue { get; private set; }
    public int FailingProgressbarMaxValue { get; private set; }
    public string FailingProgressbarTitle { get; private set; }

    /// <summary>
    /// Needs DataCells to be non-null; on a missing key val is the empty string, and any stored
    /// value is turned into text with ToString.
    /// </summary>
    public bool TryGetDataCellStringValue(string key, out string val) {
        object cellValue;
        if (DataCells.TryGetValue(key, out cellValue)) {
            val = cellValue.ToString();
            return true;
        } else {
            val = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Returns -1 both for a missing key and for a value whose text is not an integer, e.g. "12"
    /// gives 12 and "abc" gives -1.
    /// </summary>
    public int GetIntCellData(string key)
	{
		object cellValue;
		if (!DataCells.TryGetValue(key, out cellValue))
		{
			return -1;
		}
		int result;
		if (int.TryParse(cellValue.ToString(), out result))
		{
			return result;
		}
		return -1;
    }

    /// <summary>
    /// Turns a live quest into its archived form at most once: the current status is frozen into
    /// the tallies, so Claimed becomes claimed 1, failed 0.
    /// </summary>
    public void Archieve() {
        if (Id == -1) { // Already archieved
            return;
        }
        Id = -1;
        _claimedCount = Status == QuestStatus.Claimed ? 1 : 0;
        _failedCount = Status == QuestStatus.Failed ? 1 : 0;
        InitArchieve();
        NotifyObservers();
    }

    private void InitArchieve() {
        // Archived quests fall back to the constant rewards from config, dropping any dynamic
        // reward.
        _reward = Config.GetQuestConstRewards();
        Viewed = true;
        StartTime = -1;

        DataCells = null;
        TimeCapped = false;
        ProgressbarsCount = 0;

        Id = -1;
    }

    public static QuestStatus DeserializeStatus(Astrolords.Datatypes.CommandData questData) {
        // The integer "state" is cast straight to the enum with no range check.
        return (QuestStatus) questData.GetInt("state");
    }

    private bool Update(Astrolords.Datatypes.CommandData questData) {
        var needsUpdate = false;
        long id = questData.GetInt("id");
        var name = questData.GetString("name");
        var resultStatus = DeserializeStatus(questData);
        var viewed = questData.GetBool("viewed");
        var startTime = questData.GetLong("startTime");

        // A change in id, name, status or start time marks the quest as updated; data cells are
        // compared below.
        if (id != Id || name != Name || resultStatus != Status || startTime != StartTime) {
            needsUpdate = true;
        }

        Id = id;
        Name = name;
        Status = resultStatus;
        Viewed = viewed;
        StartTime = startTime;

        if (questData.ContainsKey("data")) {
            var datacells = questData.GetCommandData("data");
            var newDataCells = new Dictionary<string, object>();
            // A first data section, or a different number of cells, counts as a change; a removed
            // key is caught only through this count.
            if (DataCells == null || DataCells.Count != datacells.GetKeys().Length) {
                needsUpdate = true;
            }
            foreach (var datacell in datacells.GetKeys()) {
                object value = datacells.GetRawValue(datacell, null);
                newDataCells.Add(datacell, value);
                // A key that is new, or whose value object differs from the stored one, counts as
                // a change.
                if (DataCells != null && (!DataCells.ContainsKey(datacell) || DataCells[datacell] != value)) {
                    needsUpdate = true;
                }
            }
            DataCells = newDataCells;

            // The dynamic reward is added to a clone, not to the object config returns.
            if (DataCells.ContainsKey(DynamicRewardDataCellName)) {
                var dynamicReward = DataCells[DynamicRewardDataCellName] as Astrolords.Datatypes.CommandData;
                var dynamicRewardEntity = new Domain.EntityContainer(dynamicReward,true,false);
                _reward = Config.GetQuestConstRewards().Clone();
                _reward.Entities.Add(dynamicRewardEntity);
            } else {
                _reward = Config.GetQuestConstRewards();
            }

            if (datacells.ContainsKey("expirationTime")) {
                TimeCapped = true;
                // -1 is the fallback handed to GetLong when the value cannot be read.
                ExpirationTime = datacells.GetLong("expirationTime", -1);
            } else {
                TimeCapped = false;
            }
            
            // Progressbars
            
            ProgressbarsCount = 0;
            _progressbarValues = new List<int>();
            _progressbarMaxValues = new List<int>();
            _progressbarTypes = new List<EntityType>();
            _progressbarTitles = new List<string>();
            
            // Bars are read under numbered keys: the first has no suffix, then "1", "2" and so on.
            // Example: with expectingQuantity, expectingQuantity1 and expectingQuantity3 present,
            // counts 0 and 1 find bars, suffix "2" is missing and the loop stops, so bar 3 is
            // never read.
            while(true) {
                var suffix = ProgressbarsCount > 0 ? ProgressbarsCount.ToString() : string.Empty;
                
                if (datacells.ContainsKey("expectingQuantity" + suffix)) {
                    _progressbarMaxValues.Add(datacells.GetInt("expectingQuantity" + suffix));
                
                    if (datacells.ContainsKey("currentQuantity" + suffix)) {
                        _progressbarValues.Add(datacells.GetInt("currentQuantity" + suffix));
                    } else {
                        // A bar with no current value starts at 0, one with no type gets
                        // EntityType.None, and one with no label gets the generic localized
                        // progress title.
                        _progressbarValues.Add(0);
                    }
                    
                    if (datacells.ContainsKey("progressbarEntityType" + suffix)) {
                        _progressbarTypes.Add(Entity.NameToEntityType(datacells.GetString("progressbarEntityType" + suffix)));
                    } else {
                        _progressbarTypes.Add(EntityType.None);
                    }
                    
                    if (datacells.ContainsKey("progressbarLabel" + suffix)) {
                        _progressbarTitles.Add(AstroLordsLocalization.getValue(datacells.GetString("progressbarLabel" + suffix)));
                    } else {
                        _progressbarTitles.Add(AstroLordsLocalization.getValue("MISSIONS_PROGRESS_TITLE"));
                    }
                    
                    ProgressbarsCount++;
                } else {
                    break;
                }
            }

            // At most one failing bar exists, read from unsuffixed keys; its label is localized
            // from an empty key when absent.
            if (datacells.ContainsKey("failExpectingQuantity")) {
                HasFailingProgressbar = true;
                FailingProgressbarMaxValue = datacells.GetInt("failExpectingQuantity");
                FailingProgressbarTitle = AstroLordsLocalization.getValue(datacells.GetString("failProgressbarLabel", string.Empty));
                FailingProgressbarValue = 0;
                
                if (datacells.ContainsKey("failCurrentQuantity")) {
                    FailingProgressbarValue = datacells.GetInt("failCurrentQuantity");
                }
            } else {
                HasFailingProgressbar = false;
            }
        } else {
            // With no data section, expiry and bars are cleared but DataCells and the reward keep
            // their earlier values.
            TimeCapped = false;
            ProgressbarsCount = 0;
        }

        return needsUpdate;
    }

    public QuestConfig Config { get { return QuestsConfig.Instance.GetConfigByName(Name); } }
    public QuestViewConfig ViewConfig { get { return QuestsLocalizationConfig.Instance.GetQuestConfig(Name); } }

    /// <summary>
    /// A quest is hidden when the view config hides its status or when its battle preset's
    /// visualization is marked HideOnArena.
    /// </summary>
    public bool Visible {
        get {
            if (!ViewConfig.Visible(Status)) {
                return false;
            }
            
            var battleConfig = BattleVisualizationConfig.Instance.GetBattleVisualization(BattlePreset);
            if (battleConfig != null && battleConfig.HideOnArena) {
                return false;
            }

            return true;
        }
    }

    public QuestReward GetQuestRewards() {
        return _reward;
    }

    public bool Archieved { get { return QuestsModel.ShouldQuestBeArchieved(Status); } }

    public void IncClaimedCount() {
        _claimedCount++;
        NotifyObservers();
    }

    public void IncFailedCount() {
        _failedCount++;
        NotifyObservers();
    }

    public void IncCounts(int claimedCount, int failedCount) {
        _claimedCount += claimedCount;
        _failedCount += failedCount;
        NotifyObservers();
    }

    /// <summary>
    /// Placeholders in the configured text are filled from this quest's data.
    /// </summary>
    public string LocalizedTitle { get { return QuestView.InsertQuestCellsValues(this, ViewConfig.Title); } }
    public string LocalizedDescription { get { return QuestView.InsertQuestCellsValues(this, ViewConfig.Description); } }

    /// <summary>
    /// Empty string when there are no data cells or no battlePreset key.
    /// </summary>
    public string BattlePreset {
        get {
            const string keyName = "battlePreset";
            if (DataCells == null) {
                return string.Empty;
            }

            string result;
            TryGetDataCellStringValue(keyName, out result);
            return result;
        }
    }

    public string BattleId {
        get {
            const string keyName = "battleId";
            string result;
            if (DataCells != null && TryGetDataCellStringValue(keyName, out result)) {
                return result;
            }
            return string.Empty;
        }
    }

    public bool BattleExists {
        get { return !string.IsNullOrEmpty(BattleId); }
    }

    /// <summary>
    /// True only when this quest is not the one currently accepted and config plays visualization
    /// steps after acceptance.
    /// </summary>
    public bool CanAcceptToStartTutorialSteps {
        get { return QuestsModel.Instance.AcceptedQuestId != Id && QuestsVisualizationConfig.Instance.VisualizationStepsPlayedAfterAccept(Name); }
    }
}
}
