/*
 * Holds one stat bonus summed over the several cards that supply it, keeping each card's
 * contribution as a link for display. Each StatBuffLinkInfo records the source card type, card
 * name and the buff it gave, and builds a localized title from them.
 */
using System;
using System.Collections.Generic;

namespace AstroLords.Domain
{
    [Serializable]
    public class StatBuffInfo: BuffInfo
    {
        public List<StatBuffLinkInfo> links;

        public StatBuffInfo()
        {
            links = new List<StatBuffLinkInfo>();
        }

        public StatBuffInfo(BuffInfo buff): base(buff)
        {
            links = new List<StatBuffLinkInfo>();
        }
        
        /// <summary>
        /// Adds the linked buff's value to the total, so a new aggregate must start from zero, as
        /// StatInfo does.
        /// </summary>
        public void addLinkBuff(StatBuffLinkInfo buffLinkInfo)
        {
            buffValue += buffLinkInfo.buff.buffValue;
            links.Add(buffLinkInfo);
        }

        public string statisticsCategoryPicture
        {
            get { return statisticsCategory.picture; }
        }

    }
    public class StatBuffLinkInfo
    {
        public readonly EntityType cardType;
        public readonly string cardName;
        public readonly BuffInfo buff;


        public StatBuffLinkInfo(EntityType cardType, string cardName, BuffInfo buff)
        {
            this.cardType = cardType;
            this.cardName = cardName;
            this.buff = buff;
        }

        public string getTitle
        {
            get
            {
                string title = AstroLordsLocalization.getFormat("cardType_{0}_title", Entity.EntityTypeToName(cardType));
                // Builds "cardType title : item title", where the item title key is made from the
                // localized array name of the card type and the card name.
                title = string.Format("{0} : {1}", title, AstroLordsLocalization.getFormat("{0}_{1}_title", AstroLordsLocalization.getFormat("cardType_{0}_arrayName", Entity.EntityTypeToName(cardType)), cardName));
                return title;
            }
        }

        public string getBuffValue
        {
            get
            {
                return buff.getBuffValue;
            }
        }
    }
}
