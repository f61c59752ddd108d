/*
 * Drives the in-game mail through server commands and keeps MailModel in step with the replies.
 * OnLogin creates the model, loads the storage, groups letters into per-player dialogs, saved
 * letters and news, and only then subscribes to push notifications; OnLogout undoes both steps.
 * Each action (send, mark read, delete, archive, contact list changes, search, complaint) sends
 * one CommandData. Its response callback changes the model only when ShowErrorIfExists reports no
 * error. It then reports the server's success flag to the caller's onResponse, even after an
 * error. Every method that touches MailModel.Instance needs OnLogin to have run first.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Clans;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain.Events;
using AstroLords.Notifications;
using AstroLords.Player;

namespace AstroLords.InternalMail
{
    public static class MailController
    {
        public static event System.Action OnMailLoaded;
        public static event System.Action<MailEventInfo> OnNewLetterReceived;
        public static event System.Action<string> OnBeforeMessageSent;

        public static void OnLogin()
        {
            // The model must exist before the response arrives, because the callback calls
            // MailModel.Instance.AddLetterToDialog while it parses the mailboxes.
            MailModel.CreateModel();
            News.NewsController.OnLogin();

            CommandData request = new CommandData(ServerCommand.InternalMailGetStorage);
            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    // The news controller gets every storage response, before and regardless of
                    // the error check below.
                    News.NewsController.OnMailReceived(responseData, requestData);

                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData))
                    {
                        return;
                    }

                    CommandData data = responseData.GetCommandData("data");
                    CommandData contactsData = data.GetCommandDataOrNull("contactLists");
                    List<string> contacts = ParseContactsList(contactsData.GetArray("COMMON"));
                    var ignoreList = ParseContactsList(contactsData.GetArray("IGNORE"));

                    CommandData mailboxesData = data.GetCommandDataOrNull("mailBoxes");

                    List<LetterModel> news = null;
                    List<LetterModel> archivedMessages = null;
                    Dictionary<string, List<LetterModel>> dialogs = new Dictionary<string, List<LetterModel>>(); // messages grouped by the other player's name

                    if (mailboxesData != null)
                    {
                        foreach (string key in mailboxesData.GetKeys())
                        {
                            // Each mailbox key is parsed by name into MailBoxType. Letters in the
                            // DELETED box are never loaded.
                            MailBoxType type = (MailBoxType)System.Enum.Parse(typeof(MailBoxType), key);
                            if (type == MailBoxType.DELETED)
                            {
                                continue;
                            }

                            CommandData mailboxData = mailboxesData.GetCommandData(key);
                            // Only OUTBOX letters count as outgoing. Every other box, including
                            // NEWS and ARCHIVED, is parsed as incoming.
                            bool incoming = (type != MailBoxType.OUTBOX);

                            List<LetterModel> messages = new List<LetterModel>();
                            ArrayList itemsArray = mailboxData.GetArray("items");
                            foreach(CommandData messageData in itemsArray)
                            {
                                // playerName is null here, so every letter takes its name from its
                                // own "username" field, upper-cased.
                                messages.Add(ParseLetter(messageData, incoming, null));
                            }

                            if (type == MailBoxType.NEWS)
                            {
                                news = messages;
                            }
                            else if (type != MailBoxType.ARCHIVED)
                            {
                                foreach (LetterModel message in messages)
                                {
                                    if (!dialogs.ContainsKey(message.Username))
                                    {
                                        // The first letter for a name starts a new list. Later
                                        // ones go through AddLetterToDialog, which keeps the list
                                        // ordered by TimeStamp whatever order the boxes and items
                                        // come in.
                                        dialogs.Add(message.Username, new List<LetterModel>() {message});
                                    }
                                    else
                                    {
                                        List<LetterModel> dialog = dialogs[message.Username];
                                        MailModel.Instance.AddLetterToDialog(dialog, message);
                                    }
                                }
                            }

                            if (type == MailBoxType.ARCHIVED)
                            {
                                archivedMessages = messages;
                            }
                        }
                    }

                    if (news == null)
                    {
                        // News is never left null: with no NEWS box, the model gets an empty list.
                        news = new List<LetterModel>();
                    }

                    MailModel.Instance.InitModel(contacts, ignoreList, dialogs, archivedMessages, news);
                    // The subscription happens only after InitModel, so OnMailReceived never runs
                    // against a model whose lists are not set yet.
                    NotificationManager.MailNotificationReceived += OnMailReceived;

                    if (OnMailLoaded != null)
                    {
                        OnMailLoaded();
                    }
                })
            );
        }

        /// <summary>
        /// For incoming letters, or when no playerName is given, the name comes from the "username"
        /// field upper-cased ("bob" becomes "BOB"; missing becomes empty). Otherwise the given
        /// playerName is used unchanged, which is how a sent letter joins the dialog of the player
        /// it was sent to.
        /// </summary>
        private static LetterModel ParseLetter(CommandData letterData, bool incoming, string playerName)
        {
            string username;
            if (incoming || string.IsNullOrEmpty(playerName))
            {
                username = letterData.GetString("username", string.Empty).ToUpper();
            }
            else
            {
                username = playerName;
            }
            string text = letterData.GetString("text");
            string id = letterData.GetString("letterId");
            long timeStamp = letterData.GetLong("date");
            bool viewed = letterData.GetBool("checked");
            return new LetterModel(id, username, text, timeStamp, incoming, viewed);
        }

        private static List<string> ParseContactsList(ArrayList contactsData)
        {
            List<string> names = new List<string>();
            foreach (CommandData contactData in contactsData)
            {
                string name = contactData.GetString("username");
                names.Add(name);
            }
            return names;
        }

        public static void OnLogout()
        {
            // Unsubscribes before deleting the model, so a late notification cannot reach a null
            // Instance through OnMailReceived.
            NotificationManager.MailNotificationReceived -= OnMailReceived;
            MailModel.DeleteModel();
        }

        public static void Update()
        {

        }

        /// <summary>
        /// Receives every mail notification. Events that are not MailEventInfo are dropped by the
        /// as-cast. A pushed letter is stored as incoming and unviewed, AddLetter notifies the
        /// model's observers, and then the advisor, OnNewLetterReceived listeners and the sound are
        /// triggered in that order.
        /// </summary>
        private static void OnMailReceived(BaseEventInfo newEvent)
        {
            MailEventInfo mailEvent = newEvent as MailEventInfo;
            if (mailEvent == null)
            {
                return;
            }

            // add letter to model
            LetterModel newLetter = new LetterModel(mailEvent.MailId, mailEvent.username, mailEvent.Text, mailEvent.Date, true, false);
            MailModel.Instance.AddLetter(newLetter);

            // send notification to messenger
            AdvisorNotificationController.Instance.OnMailReceived(newLetter.Id, newLetter.LocalizedText);

            if (OnNewLetterReceived != null)
            {
                OnNewLetterReceived(mailEvent);
            }

            SoundController.Instance.OnNewMail();
        }

        public static void SendMail(string player, string text, bool copyToClan, bool copyToUnion, System.Action<bool> onResponse)
        {
            // An ordinary letter to one player: no mass flag and no destination type, so it is
            // sent with InternalMailSend.
            SendMail(player, text, false, copyToClan, copyToUnion, string.Empty, onResponse);
        }

        public static void SendMassMail(string text, System.Action<bool> onResponse)
        {
            // An empty player means no interactingUserName is sent, and massMail selects the
            // from-administration command.
            SendMail(string.Empty, text, true, false, false, string.Empty, onResponse);
        }

        public static void SendMailToAdmins(string text, string destinationType, System.Action<bool> onResponse)
        {
            // A non-empty destinationType selects InternalMailAdministration and doubles as the
            // theme, so the letter goes to "ADMINISTRATION" with that theme.
            SendMail("ADMINISTRATION", text, false, false, false, destinationType, onResponse);
        }

        /// <summary>
        /// Chooses the command in two steps, and destinationType wins over massMail. For example,
        /// ("", text, true, …, "") gives InternalMailFromAdministration, while any call with
        /// destinationType "spam" gives InternalMailAdministration. The theme is the literal
        /// "Theme" unless a destinationType is given.
        /// </summary>
        private static void SendMail(string player, string text, bool massMail, bool copyToClan, bool copyToUnion, string destinationType, System.Action<bool> onResponse)
        {
            ServerCommand command = ServerCommand.InternalMailSend;
            if (massMail)
            {
                command = ServerCommand.InternalMailFromAdministration;
            }

            if (!string.IsNullOrEmpty(destinationType))
            {
                command = ServerCommand.InternalMailAdministration;
            }

            CommandData request = new CommandData(command);
            if (string.IsNullOrEmpty(player) == false)
            {
                request.SetString("interactingUserName", player);
            }
            request.SetString("text", text);
            request.SetString("theme", string.IsNullOrEmpty(destinationType) ? "Theme" : destinationType);
            if (massMail)
            {
                request.SetBool("massMailing", true);
            }
            if (string.IsNullOrEmpty(destinationType) == false)
            {
                request.SetString("destinationType", destinationType);
            }
            request.SetBool("copyToClan", copyToClan);
            request.SetBool("copyToUnion", copyToUnion);

            // Listeners hear about the send before the request goes out, with the recipient name,
            // which is empty for mass mail.
            if (OnBeforeMessageSent != null)
            {
                OnBeforeMessageSent(player);
            }

            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                    {
                        // The server echoes the stored letter in "data". It is added as outgoing
                        // under the recipient's name, so it appears at once in that player's
                        // dialog. With an empty player it falls back to the letter's "username"
                        // field.
                        LetterModel sentLetter = ParseLetter(responseData.GetCommandData("data"), false, player);
                        MailModel.Instance.AddLetter(sentLetter);
                    }
                    // The caller gets GetSuccess of the response even when an error was shown and
                    // nothing was added.
                    bool success = NetworkCommandsProcessor.GetSuccess(responseData);
                    if (onResponse != null)
                    {
                        onResponse(success);
                    }
                })
            );
        }

        /// <summary>
        /// The mailbox id tells the server where the letter lives. If the letter is found in
        /// dialogs or saved letters, its direction picks INBOX or OUTBOX. If it is not found (news
        /// is not searched here), NEWS is assumed.
        /// </summary>
        public static void SetViewed(string id)
        {
            LetterModel letter = MailModel.Instance.GetLetter(id, false);

            MailBoxType mailbox = MailBoxType.NEWS;
            if (letter != null)
            {
                mailbox = letter.Incoming ? MailBoxType.INBOX : MailBoxType.OUTBOX;
            }

            CommandData request = new CommandData(ServerCommand.InternalMailSetChecked);
            request.SetInt("mailBoxTypeId", (int)mailbox);
            request.SetString("letterId", id);

            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                    {
                        // The second lookup includes news, so a news letter is found too.
                        // SetViewed makes the letter notify MailModel, which passes the change on
                        // to its own observers.
                        letter = MailModel.Instance.GetLetter(id, true);
                        letter.SetViewed();
                    }
                })
            );
        }

        /// <summary>
        /// Deletion is per mailbox, so the dialog's ids are split by direction. The outbox request
        /// starts only after the inbox one answers, and the caller gets true only if both
        /// succeeded. For example, inbox true and outbox false gives false. If one side has no ids,
        /// RemoveLetters reports true for it without a request.
        /// </summary>
        public static void RemoveDialog(string player, System.Action<bool> onResponse)
        {
            IEnumerable<LetterModel> messages = MailModel.Instance.GetDialog(player);
            if (messages == null)
            {
                return;
            }

            List<string> incomingIds = new List<string>();
            List<string> outcomingIds = new List<string>();
            foreach (LetterModel message in messages)
            {
                if (message.Incoming)
                {
                    incomingIds.Add(message.Id);
                }
                else
                {
                    outcomingIds.Add(message.Id);
                }
            }

            RemoveLetters(incomingIds, MailBoxType.INBOX, success =>
            {
                RemoveLetters(outcomingIds, MailBoxType.OUTBOX, success2 =>
                {
                    if (onResponse != null)
                    {
                        onResponse(success && success2);
                    }
                });
            });

        }

        /// <summary>
        /// ids is enumerated twice, once here to build the request and again in the callback to
        /// update the model, so it must give the same ids both times. An empty sequence sends
        /// nothing and reports true at once.
        /// </summary>
        public static void RemoveLetters(IEnumerable<string> ids, MailBoxType mailbox, System.Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.InternalMailDelete);
            request.SetInt("mailBoxTypeId", (int)mailbox);

            ArrayList idsArray = new ArrayList();
            foreach (string id in ids)
            {
                idsArray.Add(id);
            }

            if (idsArray.Count == 0)
            {
                if (onResponse != null)
                {
                    onResponse(true);
                }
                return;
            }

            request.SetArray("letters", idsArray);

            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                    {
                        // Batch brackets group the per-letter removals into one change for
                        // observers; RemoveLetter tells them nothing, so the change is marked here.
                        MailModel.Instance.StartBatchChange();
                        foreach (string id in ids)
                        {
                            MailModel.Instance.RemoveLetter(id);
                        }
                        MailModel.Instance.NotifyObservers();
                        MailModel.Instance.EndBatchChange();
                    }

                    if (onResponse != null)
                    {
                        onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                    }
                })
            );
        }

        public static void SaveLetter(string id, System.Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.InternalMailArchive);
            // The letter must already be in a dialog or among saved letters, because its direction
            // is read straight away.
            LetterModel letter = MailModel.Instance.GetLetter(id, false);
            // An incoming letter is taken from the inbox; otherwise it is treated as outgoing.
            MailBoxType mailbox = letter.Incoming ? MailBoxType.INBOX : MailBoxType.OUTBOX;
            request.SetInt("mailBoxTypeId", (int)mailbox);

            ArrayList idsArray = new ArrayList();
            idsArray.Add(id);
            request.SetArray("letters", idsArray);

            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                    {
                        // MoveLetterToSaved takes the letter out of wherever it is and appends it
                        // to the saved list. The same LetterModel instance captured above is
                        // moved.
                        MailModel.Instance.MoveLetterToSaved(letter);
                    }

                    if (onResponse != null)
                    {
                        onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                    }
                })
            );
        }

        public static void AddToContacts(string player, System.Action<bool> onResponse)
        {
            // true selects the common list; AddToIgnore passes false for the ignore list.
            AddToContacts(player, true, onResponse);
        }

        public static void RemoveFromContacts(string player, System.Action<bool> onResponse)
        {
            // The list is inferred from the model: a name found in Contacts is removed from the
            // common list, and any other name is removed from the ignore list.
            bool commonOrIgnore = MailModel.Instance.Contacts.Contains(player);
            RemoveFromContacts(player, commonOrIgnore, onResponse);
        }

        public static void AddToIgnore(string player, System.Action<bool> onResponse)
        {
            AddToContacts(player, false, onResponse);
        }

        private static void AddToContacts(string player, bool commonOrIgnore, System.Action<bool> onResponse)
        {
            // Names that MailLetterView.MessageShouldBeLocalized accepts are refused locally. The
            // caller gets false before the alert is shown, and no request is sent.
            if (MailLetterView.MessageShouldBeLocalized(player))
            {
                if(onResponse != null)
                    onResponse(false);

                PopUpController.Instance.showAlertWithMessageKey("ADMIN_CANT_BE_ADDED");
                return;
            }
            
            CommandData request = new CommandData(ServerCommand.InternalMailAddContact);
            request.SetInt("contactListTypeId", commonOrIgnore ? 0 : 1); // 0 - common contacts, 1 - ignore list
            ArrayList names = new ArrayList();
            names.Add(player);
            // The server takes an array of names; a single name is sent as a one-element array.
            request.SetArray("contacts", names);

            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                    {
                        // The model is updated only after the server accepts, and AddContact does
                        // not check for a duplicate name.
                        MailModel.Instance.AddContact(player, commonOrIgnore);
                    }

                    if (onResponse != null)
                    {
                        onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                    }
                })
            );
        }

        public static void RemoveFromContacts(string player, bool commonOrIgnore, System.Action<bool> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.InternalMailDeleteContact);
            request.SetInt("contactListTypeId", commonOrIgnore ? 0 : 1); // 0 - common contacts, 1 - ignore list
            request.SetString("interactingUserName", player);

            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                    {
                        MailModel.Instance.RemoveContact(player, commonOrIgnore);
                    }

                    if (onResponse != null)
                    {
                        onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                    }
                })
            );
        }

        /// <summary>
        /// Get player names that match the specified pattern.
        /// </summary>
        public static void SearchContacts(string namePattern, System.Action<List<string>> onResponse)
        {
            CommandData request = new CommandData(ServerCommand.ProfileFindUserNamesByPattern);
            request.SetString("name", namePattern);

            NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
                (responseData, requestData) =>
                {
                    // The callback always receives a list, which is empty when the server reported
                    // an error.
                    List<string> names = new List<string>();
                    if (NetworkCommandsProcessor.ShowErrorIfExists(responseData) == false)
                    {
                        ArrayList namesArray = responseData.GetArray("data");
                        foreach (CommandData nameData in namesArray)
                        {
                            string name = nameData.GetString("name");
                            names.Add(name);
                        }
                    }

                    if (onResponse != null)
                    {
                        onResponse(names);
                    }
                })
            );
        }

        /// <summary>
        /// Lets the player pick one of three localized complaint themes and confirm, then sends the
        /// letter's sender, the current player and the letter's text to the administration, with
        /// the chosen theme as destination type. Cancelling either popup reports false. A null
        /// letter sends an empty text.
        /// </summary>
        public static void Complain(LetterModel letter, System.Action<bool> onResponse)
        {
            List<string> complainThemes = new List<string>()
            {
                AstroLordsLocalization.getValue("IMAIL_COMPLAINT_INSULT"),
                AstroLordsLocalization.getValue("IMAIL_COMPLAINT_SPAM"),
                AstroLordsLocalization.getValue("IMAIL_COMPLAINT_AD"),
            };

            System.Action<int> onElementSelected = selectedInd =>
            {
                if (selectedInd == -1)   // canceled
                {
                    if (onResponse != null)
                    {
                        onResponse(false);
                    }

                    return;
                }

                // The themes list is captured, so the index from the popup maps straight onto the
                // same localized strings that were shown.
                string theme = complainThemes[selectedInd];
                string text = letter != null
                    ? string.Format("from:{0}\nto:{1}\n{2}", letter.Username, PlayerModel.CurrPlayerName, letter.Text)
                    : string.Empty;

                ConfirmationPopup.Show(confirmed =>
                {
                    if (!confirmed)
                    {
                        if (onResponse != null)
                        {
                            onResponse(false);
                        }

                        return;
                    }

                    // The theme becomes destinationType, so SendMail uses
                    // InternalMailAdministration with that theme.
                    SendMailToAdmins(text, theme, success =>
                    {
                        // The "sent" alert is shown whatever the server answered. Only onResponse
                        // carries the real result.
                        PopUpController.Instance.showAlertWithMessageKey("COMPLAIN_SENT");
                        if (onResponse != null)
                        {
                            onResponse(success);
                        }
                    });
                }, AstroLordsLocalization.getValue("MAIL_COMPLAIN_CONFIRMATION"));
            };

            // Mobile and desktop use different selection popups. Both call onElementSelected with
            // the chosen index, or -1 when cancelled.
            if (AppGlobalVariables.MobileUI)
            {
                ElementSelectionPopup.Show(null, null, complainThemes, null, null, 0, onElementSelected, true, string.Empty);
            }
            else
            {
                TextOptionSelectionPopup.Show(complainThemes, onElementSelected);
            }
        }
    }
}
