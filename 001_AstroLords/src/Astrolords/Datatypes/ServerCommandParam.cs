namespace Astrolords.Datatypes
{
    /// <summary>
    /// Names of the fields that clan commands, their answers and the clan configs carry. Each
    /// constant is the key as it stands in the JSON.
    /// </summary>
    public static class ServerCommandParam
    {
        public const string buffs = "buffs";
        public const string clan = "clan";
        public const string clanInvites = "clanInvites";
        public const string clanMemberName = "clanMemberName";
        public const string clanMemberRole = "clanMemberRole";
        public const string clanMembers = "clanMembers";
        public const string clanName = "clanName";
        public const string clanSkill = "clanSkill";
        public const string clanSkillLevels = "clanSkillLevels";
        public const string clanSkills = "clanSkills";
        public const string invitedUserName = "invitedUserName";
        public const string level = "level";
        public const string name = "name";
        public const string price = "price";
        public const string requirements = "requirements";
        public const string username = "username";
    }
}
