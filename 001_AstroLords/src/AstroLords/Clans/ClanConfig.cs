/*
 * Parses clan rules from CommandData: member and invite limits, science requirements for creating
 * and joining a clan, per-role permission sets, the leader and default role names, and the
 * creation price. Each construction replaces the static Instance with the newest config. Optional
 * list and role sections become empty collections when their keys are absent, so readers can
 * iterate them without null checks.
 */
namespace AstroLords.Clans
{
    using AstroLords.Domain;
    using Astrolords.Datatypes;
    using System.Collections;
    using System.Collections.Generic;

    public class ClanConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Holds one role's rights read from a role entry; each flag and the weight are read with
        /// GetBool and GetInt, with no key checks here.
        /// </summary>
        public class Permissions
        {
            public readonly bool Invite;
            public readonly bool WithdrawInvite;
            public readonly bool ExpelMember;
            public readonly bool Leave;
            public readonly bool RenameClan;
            public readonly bool ChangeAvatar;
            public readonly int Weight;

            public Permissions(CommandData data)
            {
                this.Invite = data.GetBool("invite");
                this.WithdrawInvite = data.GetBool("withdrawInvite");
                this.ExpelMember = data.GetBool("expelMember");
                this.Leave = data.GetBool("leave");
                this.RenameClan = data.GetBool("renameClan");
                this.ChangeAvatar = data.GetBool("changeAvatar");
                this.Weight = data.GetInt("weight");
            }
        }

        public readonly int MaxMembers;
        public readonly int MaxInvites;
        public readonly List<ScienceRequirements> CreationRequirements;
        public readonly List<ScienceRequirements> JoiningRequirements;
        public readonly Dictionary<string, Permissions> Roles;
        public readonly string LeaderRole;
        public readonly string DefaultClanRole;
        public readonly EntityContainer CreationPrice;

        public ClanConfig(CommandData data) : base(data)
        {
            // Set first, before any field is parsed, and overwritten by every later ClanConfig.
            Instance = this;
            this.MaxMembers = data.GetInt("maxMembers");
            this.MaxInvites = data.GetInt("maxInvites");

            this.CreationRequirements = new List<ScienceRequirements>();
            if (data.ContainsKey("createScienceRequirements"))
            {
                ArrayList requirements = data.GetArray("createScienceRequirements");
                foreach (CommandData item in requirements)
                {
                    this.CreationRequirements.Add(new ScienceRequirements(item));
                }
            }

            this.JoiningRequirements = new List<ScienceRequirements>();
            if (data.ContainsKey("memberScienceRequirements"))
            {
                ArrayList requirements = data.GetArray("memberScienceRequirements");
                foreach (CommandData item in requirements)
                {
                    this.JoiningRequirements.Add(new ScienceRequirements(item));
                }
            }

            this.Roles = new Dictionary<string, Permissions>();
            if (data.ContainsKey("roles"))
            {
                CommandData d = data.GetCommandData("roles");
                // Role names come from the keys of the "roles" map and index Roles; each value is
                // parsed into a Permissions.
                foreach (string i in d.GetKeys())
                {
                    var roleData = d.GetCommandData(i);
                    Permissions p = new Permissions(roleData);
                    this.Roles.Add(i, p);
                }
            }
            LeaderRole = data.TryGetString("clanLeaderRole");
            DefaultClanRole = data.TryGetString("defaultClanRole");
            // A missing "creationPrice" yields EntityContainer(false) instead of null, so
            // CreationPrice is always set.
            CommandData creationPriceCommandData = data.GetCommandDataOrNull("creationPrice");
            if (creationPriceCommandData != null)
                CreationPrice = new EntityContainer(creationPriceCommandData);
            else
                CreationPrice = new EntityContainer(false);
        }

        /// <summary>
        /// Only code inside this class can assign it, and the constructor is the only place that
        /// does; it is null until a ClanConfig is built.
        /// </summary>
        public static ClanConfig Instance {get; private set;}
         
    }
}
