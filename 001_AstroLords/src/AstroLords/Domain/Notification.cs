/*
 * Base class for the client's notifications. It keeps the raw server command and a display message
 * trimmed to a fixed length. It also offers a check for each concrete kind, done with a runtime
 * type test.
 */
using AstroLords.Services;
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class Notification
    {
        public virtual bool IsMailAutoRemove
        {
            get { return Is<MailAutoRemoveNotification>(); }
        }

        public virtual bool IsAuction
        {
            get { return Is<AuctionNotification>(); }
        }

        public virtual bool IsScience
        {
            get { return Is<ScienceNotification>(); }
        }

        public bool IsProfile
        {
            get { return Is<ProfileNotification>(); }
        }

        public bool IsTradeSale
        {
            get { return Is<TradeSaleNotification>(); }
        }

        public bool IsTradeAutoPurchase
        {
            get { return Is<AstroLords.Domain.OortCloud.AutoPurchaseNotificationData>(); }
        }

        /// <summary>
        /// A notice counts as a message notice whenever its message is non-empty; subclasses may
        /// override this.
        /// </summary>
        public virtual bool IsMessageNotification
        {
            get { return !string.IsNullOrEmpty(Message); }
        }

        private const int LETTER_TEXT_SHOWED_LENGTH = 110;

        private string _message;
        
        public string Message
        {
            get { return _message; }
            // Every assigned message goes through cutStringByMaxChars with the 110-character
            // limit, so subclasses that format long text still get a bounded string.
            set { _message = StringUtils.cutStringByMaxChars(value, LETTER_TEXT_SHOWED_LENGTH, true); }
        }

        public readonly CommandData Data;

        public Notification()
        {
            Data = null;
        }

        public Notification(CommandData commandData)
        {
            Data = commandData;
        }

        private bool Is<T>()
        {
            return this is T;
        }
    }
}
