/*
 * Works out the current player's rank when their own profile opens. It takes the first active
 * quest with Started status whose name has an EF title index, and sets the rank to that index plus
 * one. Example: index 0 gives rank 1. With no match the rank is 0. The result goes to
 * PlayerShortInfoManager.UpdateOwnRank.
 */
namespace AstroLords.Player {
    using AstroLords.Quests;

    public class RankController
    {
        public static void OnOwnProfileOpened()
        {
            UpdateRank();
        }

        private static void UpdateRank()
        {
            int ownRank = 0;
            foreach (QuestModel model in QuestsModel.Instance.ActiveQuests)
            {
                if (model.Status == QuestStatus.Started)
                {
                    int eFTitleInd = ConfigGeneralVisualization.Instance.GetEFTitleInd(model.Name);
                    if (eFTitleInd != -1)
                    {
                        ownRank = eFTitleInd + 1;
                        break;
                    }
                }
            }
            PlayerShortInfoManager.UpdateOwnRank(ownRank);
        }
    }
}
