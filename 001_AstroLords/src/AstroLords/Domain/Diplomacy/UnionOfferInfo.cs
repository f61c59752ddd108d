/*
 * Describes a pending alliance offer: the other player's name and whether the offer was made to
 * the local player.
 */
using AstroLords.Base;
using AstroLords.Localisation;
using AstroLords.Player;
using AstroLords.Services;
using Astrolords.Datatypes;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.Domain.Diplomacy
{
    public class UnionOfferInfo: DomainObject
    {        
        public readonly string Username;
        public readonly bool OfferToMe;
        public UnionOfferInfo(string username, bool offerToMe)
        {
            Username = username;
            OfferToMe = offerToMe;
        }
        /// <summary>
        /// The username is upper-cased here, so names from server data compare by their upper-case
        /// form.
        /// </summary>
        public UnionOfferInfo(CommandData data) :
            this(data.GetString("username").ToUpper(), data.GetBool("offerToMe"))
        {
            
        }
    }
}
