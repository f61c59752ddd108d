/*
 * One offer row of the offerwall. It shows the offer picture and quest, and picks which of four
 * panels to show from the quest status and a per-player, per-quest flag in PlayerPrefs. Clicking
 * the action button runs the offer's action. After success, a quest with a zero finish-now cost is
 * completed at once; otherwise the flag is saved and Show runs again.
 */
using AstroLords.Quests;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class OfferView : MonoBehaviour
{
    [SerializeField] private UITexture _pic;
    [SerializeField] private WaitingArrowWithBlackout _picWaiting;
    [SerializeField] private QuestView _questView;
    [SerializeField] private GameObject _actionButtonParent;
    [SerializeField] private GameObject _waitingCompletionParent;
    [SerializeField] private GameObject _claimedParent;
    [SerializeField] private GameObject _failedParent;
    [SerializeField] private WaitingArrowWithBlackout _actionWaiting;

    private QuestModel _quest;

    public void Show(QuestModel quest)
    {
        _quest = quest;
        ConfigOffer offerConfig = ConfigOfferwall.Instance.GetOffer(_quest.Name);
        _picWaiting.ShowWaiting();
        // The spinner hides whether or not the download succeeded.
        PicturesDownloadManager.GetPicture(offerConfig.PicURL, _pic, (success) => { _picWaiting.Hide(); });
        _questView.SetQuest(_quest);
        bool actionTaken = IsActionTaken(_quest.Id);
        // Started and not yet acted on shows the action button; Started and acted on shows the
        // waiting panel. Statuses other than Started, Claimed or Failed hide all four panels.
        _actionButtonParent.SetActive(_quest.Status == QuestStatus.Started && !actionTaken);
        _waitingCompletionParent.SetActive(_quest.Status == QuestStatus.Started && actionTaken);
        _claimedParent.SetActive(_quest.Status == QuestStatus.Claimed);
        _failedParent.SetActive(_quest.Status == QuestStatus.Failed);
    }

    private static string GetActionTakenKey(long questId)
    {
        // Quest 42 gives "<player name>_OFFERACTION_42", so each player on a device keeps separate
        // flags.
        return AstroLords.Player.PlayerModel.CurrPlayerName + "_OFFERACTION_" + questId;
    }

    public static bool IsActionTaken(long questId)
    {
        return PlayerPrefs.GetInt(GetActionTakenKey(questId), 0) == 1;
    }

    public static void SaveActionTaken(long questId)
    {
        PlayerPrefs.SetInt(GetActionTakenKey(questId), 1);
    }

    public void OnTakeActionClicked()
    {
        ConfigOffer offerConfig = ConfigOfferwall.Instance.GetOffer(_quest.Name);
        var performer = OfferTypesFactory.CreateActionPerformer(offerConfig.ActionType);
        if (performer == null)
        {
            PopUpController.Instance.showAlertWithMessageKey("OFFER_UNKNOWN_ACTION_TYPE");
            return;
        }
        _actionWaiting.ShowWaiting();
        performer.StartAction(offerConfig, success =>
        {
            _actionWaiting.Hide();
            if (!success)
            {
                return;
            }
            var questCostDeuterium = _quest.Config.GetQuestFinishNowDeuteriumPrice();
            // True only when the finish-now price is exactly one quantity, of Deuterium, equal to
            // zero, so completing now costs nothing.
            bool finishedImmediately = questCostDeuterium != null && 
                questCostDeuterium.Quantities.Count == 1 && 
                questCostDeuterium.ContainsEntityType(EntityType.Deuterium) &&
                questCostDeuterium.Deuterium == 0;
            if (finishedImmediately)
            {
                _actionWaiting.ShowWaiting();
                QuestsController.Instance.SendCompleteNow(_quest.Id, true, completedQuest => { _actionWaiting.Hide(); });
            }
            else
            {
                SaveActionTaken(_quest.Id);
                // Showing again with the flag set swaps the action button for the
                // waiting-completion panel.
                Show(_quest);
            }
        });
    }
}
