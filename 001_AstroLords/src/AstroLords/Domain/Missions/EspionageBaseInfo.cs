/*
 * Builds a spied base summary from command data: the upper-cased username comes from the outer
 * object, and the id, name and location come from the nested "base" entry, replacing the null and
 * -1 placeholders.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.Missions
{
    /**
     * Represents basic info about spied base.
     */
    public class EspionageBaseInfo : BaseInfo
    {
        public readonly string username;

        public EspionageBaseInfo(CommandData data) : base(null, -1)
        {
            username = data.GetString("username").ToUpper();
            data = data.GetCommandData("base");
            id = data.GetInt("id");
            name = data.GetString("name");
            SetLocation(data.getTypeOrNull<BaseLocationInfo>("location"));
        }
    }
}
