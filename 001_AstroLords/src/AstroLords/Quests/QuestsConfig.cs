/*
 * Builds a map from quest name to QuestConfig out of the "quests" node and serves lookups by name.
 * The map is a static field that each construction replaces, together with Instance, so every
 * reader sees the most recently loaded data.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;

namespace AstroLords.Quests
{
	public class QuestsConfig : BaseDataConfigInfo
	{
        public static QuestsConfig Instance { get; private set; }

        /// <summary>
        /// This is a public static field, so code outside the class can read or reassign it
        /// directly, and each new QuestsConfig overwrites it.
        /// </summary>
        public static Dictionary<string, QuestConfig> _questConfigs;

		public QuestsConfig(CommandData data): base(data)
		{
            Instance = this;

			_questConfigs = new Dictionary<string, QuestConfig>();
            CommandData questsData = data.GetCommandData("quests");
			foreach(string key in questsData.GetKeys())
			{
				// Dictionary.Add throws on a duplicate quest name.
				_questConfigs.Add(key, new QuestConfig(questsData.GetCommandData(key)));
			}
		}

        #region old visual ways of everything
        
        public static string SendReplyMessage = "Q_COMMUNICATION";
        public static string TrainingBattle = "Q_ARENA_TR_FIGHT_HIDDEN";
        public static string MoreActions  =  "MORE_ACTION";
        public static string RateGame = "RATE_GAME";
        public static string OpenEncyclopedia = "Q_ENCYCLOPEDIA";
        public static string TutorialCompleted = "TUTORIAL_REWARD";
        public static string PromoPeriod = "Q_PROMO_PERIOD";
        public static string BuySubscription = "Q_PREMIUM_SUBSCRIPTION";
        public static string OnceShownTutorialQuest = "T_ALT_TUTORIAL";
        public static string FBInviteReward = "EXTERNAL_INVITE_AWARD";

        #endregion
        
        /// <summary>
        /// An unknown name does not return null. It returns a fresh QuestConfig built from null
        /// data, which is not stored, so every miss creates a new object.
        /// </summary>
        public QuestConfig GetConfigByName(string name)
        {
            if (_questConfigs.ContainsKey(name))
            {
                return _questConfigs[name];
            }

            return new QuestConfig(null);
        }
    }
}
