/*
 * Wraps a quest's config node and builds reward, buff and instant finish or fail price objects
 * from it on request. The node may be null, and each getter then returns an empty reward or null.
 */
namespace AstroLords.Quests
{
    using Astrolords.Datatypes;
    using AstroLords.Buffs;
    using AstroLords.Domain;
    using System.Collections;
    using System.Collections.Generic;

    public class QuestConfig
    {
        /// <summary>
        /// This may be null; every getter checks it first.
        /// </summary>
        private CommandData _data;
        private List<BuffConfig> _buffs;

        public QuestConfig(CommandData data)
        {
            this._data = data;
        }

        /// <summary>
        /// Builds the buff list once and caches it. With no data, no "buffs" key or an empty array
        /// it returns null, not an empty sequence, and it tries again on the next call.
        /// </summary>
        public IEnumerable<BuffConfig> GetBuffs()
        {
            if ((this._buffs == null) && (this._data != null))
            {
                if (this._data.ContainsKey("buffs"))
                {
                    foreach (CommandData data in this._data.GetArray("buffs"))
                    {
                        // The list is created only for the first element, which is why an empty
                        // array still yields null.
                        if (this._buffs == null)
                        {
                            this._buffs = new List<BuffConfig>();
                        }
                        this._buffs.Add(new BuffConfig(data));
                    }
                }
            }
            return this._buffs;
        }

        /// <summary>
        /// Without data, a default QuestReward is returned instead of null.
        /// </summary>
        public QuestReward GetQuestConstRewards()
        {
            if (this._data == null)
            {
                return new QuestReward();
            }
            return new QuestReward(this._data);
        }

        public EntityContainer GetQuestFailNowDeuteriumPrice()
        {
            if (this._data == null)
            {
                return null;
            }
            if (!this._data.ContainsKey("failPrice"))
            {
                return null;
            }
            return new EntityContainer(this._data.GetCommandData("failPrice"));
        }

        public EntityContainer GetQuestFinishNowDeuteriumPrice()
        {
            if (this._data == null)
            {
                return null;
            }
            if (!this._data.ContainsKey("completePrice"))
            {
                return null;
            }
            return new EntityContainer(this._data.GetCommandData("completePrice"));
        }

        /// <summary>
        /// Prefers the "completePrice" entry and falls back to "failPrice"; returns null when
        /// neither exists.
        /// </summary>
        public EntityContainer GetQuestFinishOrFailNowPrice()
        {
            EntityContainer questFinishNowDeuteriumPrice = this.GetQuestFinishNowDeuteriumPrice();
            if (questFinishNowDeuteriumPrice != null)
            {
                return questFinishNowDeuteriumPrice;
            }
            return this.GetQuestFailNowDeuteriumPrice();
        }
    }
}
