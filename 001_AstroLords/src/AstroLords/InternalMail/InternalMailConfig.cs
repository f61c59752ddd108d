/*
 * Holds mail limits parsed from server config data: a page size plus, for each client role, limits
 * on box sizes, contact list sizes, letter rate, sending delay, and theme and text size. The data
 * constructor reads the role map under destinationTypeToRestrictions, parses each key as a
 * ClientRoleType and builds a nested restrictions object from its value. The most recently
 * constructed instance becomes Instance. CurrRoleConfig looks up the restrictions for the role
 * held in AppGlobalVariables.ClientRole.
 */
using System;
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.InternalMail
{
    public class InternalMailConfig : BaseDataConfigInfo
    {
        public static InternalMailConfig Instance { get; private set; }    
        public readonly int pageSize;

        private readonly Dictionary<ClientRoleType, MailRestrictionsConfigData> mailRestrictionsByPlayerRole;

        public InternalMailConfig()
        {
            Instance = this;            
            this.mailRestrictionsByPlayerRole = new Dictionary<ClientRoleType, MailRestrictionsConfigData>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, which creates the empty role map before the
        /// loop fills it.
        /// </summary>
        public InternalMailConfig(CommandData data) : this()
        {
            Instance = this;
            CommandData mailRestrictionsByRole = data.GetCommandData("destinationTypeToRestrictions");
            Dictionary<string, object> mailRestrictionsPairs = mailRestrictionsByRole.GetCopyOfDictonary();

            foreach (KeyValuePair<string, object> pair in mailRestrictionsPairs)
            {
                // Enum.Parse throws for a key that names no ClientRoleType, so one unknown role
                // makes the whole constructor throw.
                ClientRoleType clientRoleType = (ClientRoleType)Enum.Parse(typeof(ClientRoleType), pair.Key);

                // Each value must be a nested CommandData; otherwise the cast throws.
                this.mailRestrictionsByPlayerRole.Add(clientRoleType, new MailRestrictionsConfigData((CommandData)pair.Value));
            }

            this.pageSize = data.GetInt("pageSize");
        }

        public MailRestrictionsConfigData CurrRoleConfig
        {
            // Throws KeyNotFoundException when the config has no entry for the current role.
            get { return this.mailRestrictionsByPlayerRole[AppGlobalVariables.ClientRole]; }
        }

        public class MailRestrictionsConfigData
        {
            public MailRestrictionsConfigData(CommandData data)
            {
                // Null data leaves the nested configs null and every limit at zero.
                if (data == null) return;
                // A missing box or contact section still produces an object, with all its sizes at
                // zero rather than null.
                this.boxConfig = new BoxSizeConfig(data.GetCommandDataOrNull("boxSizes"));
                this.contactsConfig = new ContactListSizeConfig(data.GetCommandDataOrNull("contactListSizes"));
                this.lettersMaxNumPerHour = data.GetInt("lettersMaxNumPerHour");
                // Read from the sendingDelayTimeInterval key.
                this.sendingDelayTimeIntervalInSeconds = data.GetInt("sendingDelayTimeInterval");
                this.themeSizeLimit = data.GetInt("themeSizeLimit");
                this.textSizeLimit = data.GetInt("textSizeLimit");
            }

            public BoxSizeConfig boxConfig;
            public ContactListSizeConfig contactsConfig;
            public readonly int lettersMaxNumPerHour;
            public readonly int sendingDelayTimeIntervalInSeconds;
            public readonly int themeSizeLimit;
            public readonly int textSizeLimit;

            public class BoxSizeConfig
            {
                public BoxSizeConfig(CommandData data)
                {
                    if (data != null)
                    {
                        this.inboxSize = data.GetInt("INBOX");
                        this.outboxSize = data.GetInt("OUTBOX");
                        this.archiveSize = data.GetInt("ARCHIVE");
                        // The deleted box size is read from the TRASH key.
                        this.deletedSize = data.GetInt("TRASH");
                    }
                }
                public readonly int inboxSize;
                public readonly int outboxSize;
                public readonly int archiveSize;
                public readonly int deletedSize;
            }

            public class ContactListSizeConfig
            {
                public ContactListSizeConfig(CommandData data)
                {
                    if (data != null)
                    {
                        this.commonSize = data.GetInt("COMMON");
                        this.ignoreSize = data.GetInt("IGNORE");
                    }
                }
                public readonly int commonSize;
                public readonly int ignoreSize;
            }
        }
    }
}
