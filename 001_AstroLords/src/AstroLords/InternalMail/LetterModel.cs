/*
 * Represents one mail letter whose id, name, text, timestamp and direction never change, plus a
 * Viewed flag. SetViewed notifies observers, and that is how MailModel hears that a letter was
 * read.
 */
namespace AstroLords.InternalMail
{
	public class LetterModel : Observers.Observable
	{
        public readonly string Id;
        public readonly string Username;
        public readonly string Text;
        public readonly long TimeStamp;
        public readonly bool Incoming;

        public bool Viewed { get; private set; }

        public LetterModel(string id, string username, string text, long timeStamp, bool incoming, bool viewed)
        {
            Id = id;
            Username = username;
            Text = text;
            TimeStamp = timeStamp;
            Incoming = incoming;
            Viewed = viewed;
        }

        public void SetViewed()
        {
            Viewed = true;
            NotifyObservers();
        }
        public string LocalizedText
        {
            // Text is passed through MailLetterView.LocalizeIfNeeded together with the username,
            // so the shown text can differ from Text.
            get { return MailLetterView.LocalizeIfNeeded(Username, Text); }
        }
	}
}
