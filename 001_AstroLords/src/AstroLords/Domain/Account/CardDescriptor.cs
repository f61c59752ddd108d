/*
 * Describes a card as a buff source. Its title comes from a localization key built from the
 * descriptor name and the card name, and the lord name is its second line.
 */
using System.Collections;

namespace AstroLords.Domain.Account
{
    public class CardDescriptor : BuffableDescriptor
    {
        private string _cardName;
        private string _lordName;
        private int _cardId;

        public CardDescriptor(ArrayList array)
            : base(array)
        {
            // Non-string elements become null through as; the card id is not in the array and
            // stays 0.
            _cardName = array[0] as string;
            _lordName = array[1] as string;
        }

        public CardDescriptor(EntityType descriptorType, string cardName, string lordName,
            int cardId) : base(descriptorType)
        {
            _cardName = cardName;
            _lordName = lordName;
            _cardId = cardId;
        }

        public string CaptainName
        {
            get { return _lordName; }
        }

        public int CardId
        {
            get { return _cardId; }
        }

        /// <summary>
        /// base.localizedName is the descriptor name, so descriptor name X and card name Y look up
        /// the key X_Y_title.
        /// </summary>
        public override string localizedName => AstroLordsLocalization.getValue(base.localizedName + "_" + _cardName + "_title");

        public override string secondLocalizedName => _lordName;
    }
}
