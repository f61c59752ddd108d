/*
 * Contract durations by name, read from the "contracts" section and served through static
 * accessors that rely on the last constructed instance.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class ConfigContracts : BaseDataConfigInfo {
    private static ConfigContracts _instance;
    private Dictionary<string, long> _durations;
    
    public ConfigContracts(CommandData data) : base(data) {
        _instance = this;
        _durations = new Dictionary<string, long>();
        // The section is required. Each key becomes a name and its value is read as a long
        // duration.
        CommandData contractsData = data.GetCommandData("contracts");
        foreach (string name in contractsData.GetKeys()) {
            long duration = contractsData.GetLong(name);
            _durations.Add(name, duration);
        }
    }

    /// <summary>
    /// Throws NullReferenceException before any instance exists, and KeyNotFoundException for an
    /// unknown name.
    /// </summary>
    public static long GetContractDurationByName(string name) {
        return _instance._durations[name];
    }

    public static IEnumerable<string> DurationNames{
        get { return _instance._durations.Keys; }
    }
}
