/*
 * Reads user storage and general-slot limits plus the ordered list of guild progress requirements,
 * registering the config as the static Instance.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using Astrolords.Datatypes;

public class UserConfig : BaseDataConfigInfo
{
    public static UserConfig Instance;
    private CommandData _data;

    public readonly int IdentifiablesCapacity;
    public readonly int InitialGeneralsCapacity;
    public readonly List<GuildRequirement> Guilds;

    public UserConfig(CommandData data) : base(data)
    {
        Instance = this;
        IdentifiablesCapacity = data.GetInt("storageCapacity");
        InitialGeneralsCapacity = data.GetInt("lordSlotsInitialCount");

        Guilds = new List<GuildRequirement>();
        // progress is optional; without it Guilds stays empty rather than null.
        var progress = data.GetArray("progress",null);
        if (progress != null)
        {
            foreach (CommandData item in progress)
            {
                Guilds.Add(new GuildRequirement(item));
            }
        }
    }

    /// <summary>
    /// One entry per progress element, kept in array order.
    /// </summary>
    public class GuildRequirement
    {
        public readonly int SumCapLevels;
        public readonly List<ScienceRequirements> Sciences;

        /// <summary>
        /// A missing level-sum requirement reads as 0 and missing scienceRequirements leave
        /// Sciences empty, so callers can iterate both without null checks.
        /// </summary>
        public GuildRequirement(CommandData data)
        {
            SumCapLevels = data.GetInt("summLordsLevelRequirement", 0);
            var arr = data.GetArray("scienceRequirements", null);
            Sciences = new List<ScienceRequirements>();
            if (arr == null) return;
    
            foreach (CommandData comdata in arr)
            {
                Sciences.Add(new ScienceRequirements(comdata));
            }

        }
   
    }
}
