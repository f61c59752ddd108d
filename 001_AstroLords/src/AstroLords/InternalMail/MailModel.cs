/*
 * Holds the client-side mail state as a single static Instance: contact and ignore lists,
 * per-player dialogs sorted by timestamp, saved letters, news, and buffable contact limits.
 * CreateModel must come before InitModel, because the controller fills dialogs through
 * AddLetterToDialog in between. DeleteModel releases the limits on logout. The model observes the
 * letters it keeps, and letter changes reach UpdateData and are passed on to the model's own
 * observers. The mutating methods notify observers, except RemoveLetter and AddLetterToDialog,
 * whose callers notify instead.
 */
using System.Collections.Generic;
using AstroLords.Clans;
using AstroLords.Observers;
using AstroLords.Buffs;
using AstroLords.Player;

namespace AstroLords.InternalMail
{
    public class MailModel : Observable, IObserver
    {
        public static MailModel Instance { get; private set; }
        private List<string> _contacts;
        private List<string> _ignoreList;
        private Dictionary<string, List<LetterModel>> _dialogs;
        private List<LetterModel> _savedMessages;
        private List<LetterModel> _news;
        private BuffableInt _contactsLimit;
        private BuffableInt _ignoreLimit;

        public ReadonlyList<LetterModel> News;

        public MailModel()
        {

        }

        public static void CreateModel()
        {
            Instance = new MailModel();
        }

        public static void DeleteModel()
        {
            // Returns without destroying anything when InitModel has not created the limits yet.
            if (Instance == null || Instance._contactsLimit == null)
            {
                return;
            }

            Instance._contactsLimit.Destroy();
            Instance._ignoreLimit.Destroy();

            Instance = null;
        }

        /// <summary>
        /// Takes ownership of the lists passed in, without copying them. Only letters in dialogs
        /// get an observer here. Both limits start from the current role's configured sizes,
        /// wrapped in BuffableInt for the current player, and need PlayerModel.CurrPlayer to be
        /// set.
        /// </summary>
        public void InitModel(List<string> contacts, List<string> ignoreList, Dictionary<string, List<LetterModel>> dialogs, List<LetterModel> savedMessages, List<LetterModel> news)
        {
            _contacts = contacts;
            _ignoreList = ignoreList;
            _dialogs = dialogs;
            _savedMessages = savedMessages;
            foreach (List<LetterModel> dialog in dialogs.Values)
            {
                foreach (LetterModel letter in dialog)
                {
                    letter.AddObserver(this);
                }
            }
            _news = news;

            Contacts = new ReadonlyList<string>(this._contacts);
            IgnoreList = new ReadonlyList<string>(this._ignoreList);
            News = new ReadonlyList<LetterModel>(_news);

            this._contactsLimit = new BuffableInt(InternalMailConfig.Instance.CurrRoleConfig.contactsConfig.commonSize, "USER/INTERNAL_MAIL/CONTACT_LIST/COMMON/MAX_SIZE", PlayerModel.CurrPlayer.Id, new PredicatesCollection());
            this._ignoreLimit = new BuffableInt(InternalMailConfig.Instance.CurrRoleConfig.contactsConfig.ignoreSize, "USER/INTERNAL_MAIL/CONTACT_LIST/IGNORE/MAX_SIZE", PlayerModel.CurrPlayer.Id, new PredicatesCollection());

            NotifyObservers();
        }

        public ReadonlyList<string> Contacts;
        public ReadonlyList<string> IgnoreList;
        public int ContactsLimit
        {
            get { return _contactsLimit.Value; }
        }
        public int IgnoreLimit
        {
            get { return _ignoreLimit.Value; }
        }

        /// <summary>
        /// Searches dialogs first, then saved letters, and news only when searchNews is true. The
        /// first letter with a matching id wins, and null means it was not found.
        /// </summary>
        public LetterModel GetLetter(string id, bool searchNews = false)
        {
            foreach (List<LetterModel> dialog in _dialogs.Values)
            {
                foreach (LetterModel letter in dialog)
                {
                    if (letter.Id == id)
                    {
                        return letter;
                    }
                }
            }

            foreach (LetterModel savedLetter in _savedMessages)
            {
                if (savedLetter.Id == id)
                {
                    return savedLetter;
                }
            }

            if (searchNews)
            {
                foreach (LetterModel savedLetter in _news)
                {
                    if (savedLetter.Id == id)
                    {
                        return savedLetter;
                    }
                }
            }

            return null;
        }

        public LetterModel GetLetter(string otherPlayer, int ind)
        {
            if (!_dialogs.ContainsKey(otherPlayer))
            {
                return null;
            }

            // An index past the end of the dialog gives null instead of an exception.
            if (ind < _dialogs[otherPlayer].Count)
            {
                return _dialogs[otherPlayer][ind];
            }

            return null;
        }

        public int GetDialogLength(string otherPlayer)
        {
            if (!_dialogs.ContainsKey(otherPlayer))
            {
                return 0;
            }

            return _dialogs[otherPlayer].Count;
        }

        public IEnumerable<LetterModel> GetDialog(string playerName)
        {
            if (_dialogs.ContainsKey(playerName))
            {
                return _dialogs[playerName];
            }

            return null;
        }

        public IEnumerable<LetterModel> GetSavedMessages()
        {
            return _savedMessages;
        }

        public int GetSavedMessagesCount()
        {
            return _savedMessages.Count;
        }

        public int DialogsCount
        {
            get { return _dialogs.Count; }
        }

        public IEnumerable<string> DialogPlayerNames
        {
            get { return _dialogs.Keys; }
        }

        /// <summary>
        /// The dialog must exist and be non-empty. Because dialogs are kept in ascending TimeStamp
        /// order, the last letter holds the latest time.
        /// </summary>
        public long GetDialogLastUpdateTime(string playerName)
        {
            return _dialogs[playerName][_dialogs[playerName].Count - 1].TimeStamp;
        }

        /// <summary>
        /// Built fresh on each call from the current clan's members, leaving out the current
        /// player. With no clan it is empty.
        /// </summary>
        public ReadonlyList<string> GetClanContacts()
        {
            List<string> contacts = new List<string>();
            if (ClansModel.Instance.CurrClan != null)
            {
                foreach (ClanMemberModel member in ClansModel.Instance.CurrClan.Members)
                {
                    if (member.Name == PlayerModel.CurrPlayerName)
                    {
                        continue;
                    }

                    contacts.Add(member.Name);
                }
            }
            return new ReadonlyList<string>(contacts);
        }

        public ReadonlyList<string> GetContactsByType(ContactListType type)
        {
            switch (type)
            {
                case ContactListType.COMMON:
                    return Instance.Contacts;
                case ContactListType.IGNORE:
                    return Instance.IgnoreList;
                case ContactListType.CLAN:
                    return Instance.GetClanContacts();
            }
            return null;
        }

        /// <summary>
        /// The clan limit is the clan's member capacity, or 0 when the current player has no clan
        /// name. Unlisted types also give 0.
        /// </summary>
        public int GetContactsLimitByType(ContactListType type)
        {
            switch (type)
            {
                case ContactListType.COMMON:
                    return Instance.ContactsLimit;
                case ContactListType.IGNORE:
                    return Instance.IgnoreLimit;
                case ContactListType.CLAN:
                    if (string.IsNullOrEmpty(PlayerModel.CurrPlayer.ClanName))
                        return 0;
                    var clan = ClansModel.Instance.GetClan(PlayerModel.CurrPlayer.ClanName);
                    return clan.MembersCapacity;
            }
            return 0;
        }

        public void RemoveDialog(string otherPlayer)
        {
            List<LetterModel> dialog = _dialogs[otherPlayer];
            if (dialog != null)
            {
                foreach (LetterModel letter in dialog)
                {
                    letter.RemoveObserver(this);
                }
            }
             
            _dialogs.Remove(otherPlayer);
            NotifyObservers();
        }

        /// <summary>
        /// Does not notify observers, so batch removals can notify once. A letter found in a dialog
        /// is removed, and if that leaves the dialog empty, the dialog's key is dropped too.
        /// </summary>
        public void RemoveLetter(string id)
        {
            LetterModel letterForRemove = null;
            foreach (KeyValuePair<string, List<LetterModel>> kvp in _dialogs)
            {
                List<LetterModel> lettersList = kvp.Value;
                foreach (LetterModel letter in lettersList)
                {
                    if (letter.Id == id)
                    {
                        letterForRemove = letter;
                        break;
                    }
                }

                if (letterForRemove != null)
                {
                    lettersList.Remove(letterForRemove);
                    letterForRemove.RemoveObserver(this);
                    if (lettersList.Count == 0)
                    {
                        _dialogs.Remove(kvp.Key);
                        // Returning right after removing the key means the dictionary enumeration
                        // is never resumed after it has been changed.
                        return;
                    }
                    // Breaking out after the list change likewise stops the enumeration; the
                    // search then goes on to saved letters and news.
                    break;
                }
            }

            foreach (LetterModel letter in _savedMessages)
            {
                if (letter.Id == id)
                {
                    letterForRemove = letter;
                    break;
                }
            }

            if (letterForRemove != null)
            {
                _savedMessages.Remove(letterForRemove);
                letterForRemove.RemoveObserver(this);
            }

            foreach (LetterModel letter in _news)
            {
                if (letter.Id == id)
                {
                    letterForRemove = letter;
                    break;
                }
            }

            if (letterForRemove != null)
            {
                _news.Remove(letterForRemove);
                letterForRemove.RemoveObserver(this);
            }
        }

        public void AddLetter(LetterModel letter)
        {
            List<LetterModel> dialog;
            if (!_dialogs.TryGetValue(letter.Username, out dialog))
            {
                _dialogs.Add(letter.Username, new List<LetterModel>() {letter});
                letter.AddObserver(this);
            }
            else
            {
                AddLetterToDialog(dialog, letter);
            }

            NotifyObservers();
        }

        /// <summary>
        /// Keeps the dialog in ascending TimeStamp order by scanning from the end for the last
        /// letter that is strictly older. For example, with stamps [10, 20, 20] a new 20 goes in at
        /// index 1, ahead of the equal ones, and a new 5 falls through to index 0. It does not
        /// notify observers.
        /// </summary>
        public void AddLetterToDialog(List<LetterModel> dialog, LetterModel letter)
        {
            letter.AddObserver(this);
            for (int i = dialog.Count - 1; i >= 0; i--)
            {
                if (dialog[i].TimeStamp < letter.TimeStamp)
                {
                    dialog.Insert(i + 1, letter);
                    return;
                }
            }

            dialog.Insert(0, letter);
        }

        public void MoveLetterToSaved(LetterModel letter)
        {
            // RemoveLetter also detaches this model as observer, so it is attached again below
            // once the letter is in the saved list.
            RemoveLetter(letter.Id);
            _savedMessages.Add(letter);
            letter.AddObserver(this);

            NotifyObservers();
        }

        public void AddContact(string name, bool commonOrIgnore)
        {
            List<string> contacts = commonOrIgnore ? _contacts : _ignoreList;
            contacts.Add(name);
            NotifyObservers();
        }

        public void RemoveContact(string name, bool commonOrIgnore)
        {
            List<string> contacts = commonOrIgnore ? _contacts : _ignoreList;
            // Removing a name that is not in the chosen list changes nothing, but observers are
            // still notified.
            contacts.Remove(name);
            NotifyObservers();
        }
        /// <summary>
        /// Counts unviewed letters across all dialogs only; saved letters and news are not
        /// included. Before InitModel it returns 0.
        /// </summary>
        public int GetUnreadMessagesCount()
        {
            int count = 0;
            if (_dialogs != null)
            {
                foreach (List<LetterModel> messages in _dialogs.Values)
                {
                    foreach (LetterModel message in messages)
                    {
                        if (!message.Viewed)
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Called when an observed letter changes, for example through SetViewed, so that views
        /// watching the model refresh.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            NotifyObservers();
        }
    }
}
