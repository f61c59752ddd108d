/*
 * Keeps the entries of the News array as CommandData sections and hands them out through the
 * static Instance; a missing array gives an empty list.
 */
using System.Collections.Generic;
using System.Collections;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class ConfigNews : AstroLords.Domain.BaseDataConfigInfo
{
    private List<CommandData> _newsData;

    public ConfigNews(CommandData data) : base(data)
    {
        Instance = this;
        var valuesArray = data.GetArray("News", null);
        _newsData = new List<CommandData>();
        if (valuesArray == null)
            return;

        foreach (CommandData datum in valuesArray) _newsData.Add(datum);
    }

    public static ConfigNews Instance { get; private set; }

    /// <summary>
    /// Returns the stored list itself, in config order.
    /// </summary>
    public IEnumerable<CommandData> GetNewsDatas()
    {
       return _newsData;
    }
}
