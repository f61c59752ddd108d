/*
 * Holds one entry of a mail contact list: its list type, the contact's name and avatar, and three
 * check flags. It can be built empty, from a name and avatar, from a CommandData's "name" and
 * "avatar" strings, or with a random name.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.InternalMail
{
    [System.Serializable]
    public class ContactInfo
    {
        public ContactListType contactType;
        public string contactName;
        public string avatarName;
        public bool lettersChecked;
		public bool IsStartChecked;
		public bool IsChecked;

        public ContactInfo()
        {

        }

        public ContactInfo(string contactName, string avatarName)
        {
            this.contactName = contactName;
            this.avatarName = avatarName;
        }

        public ContactInfo(string contactName, string avatarName, bool lettersChecked)
        {
            this.contactName = contactName;
            this.avatarName = avatarName;
            this.lettersChecked = lettersChecked;
        }

        /// <summary>
        /// Builds a name from a number in 1000–4999 (Next's upper bound is exclusive) followed by
        /// "man", for example "1234man". The bool is not read, and avatarName stays null.
        /// </summary>
        public ContactInfo(bool fake)
        {
            System.Random rnd = new System.Random();
            contactName = rnd.Next(1000, 5000).ToString() + "man";
        }

        public ContactInfo(CommandData data)
        {
            contactName = data.GetString("name");
            avatarName = data.GetString("avatar");
        }

        public override string ToString()
        {
            return string.Format("Contact[ {0} : {1} ]", contactName, avatarName);
        }
    }
}
