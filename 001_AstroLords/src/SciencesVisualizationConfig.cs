/*
 * Reads the screen position of each science and the start and end points of the lines drawn
 * between sciences. Positions are stored by science name, with a missing x or y read as 0. Links
 * are split into two lists, where index i of LinkStarts pairs with index i of LinkEnds. If
 * "sciences" is absent, the constructor returns before reading links, so LinkStarts and LinkEnds
 * stay null; the same happens when "links" is absent.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using UnityEngine;

public class SciencesVisualizationConfig : BaseDataConfigInfo 
{
	public static SciencesVisualizationConfig Instance;
    public SciencesVisualizationConfig(CommandData data) : base(data)
	{

		Instance = this;

        _posOnScreen = new Dictionary<string, Vector2>();
        ArrayList sciences = data.GetArray("sciences", null);
        if (sciences == null)
        {
            return;
        }
		foreach (CommandData scienceData in sciences)
		{
            string name = scienceData.GetString("name");
            Vector2 posInListGames = new Vector2(scienceData.GetFloat("x", 0f), scienceData.GetFloat("y", 0f));

		    // Dictionary.Add throws if two entries share a name.
		    _posOnScreen.Add(name, posInListGames);				
		}


        ArrayList links = data.GetArray("links", null);
        if (links == null)
        {
            return;
        }

        List<Vector2> linkStarts = new List<Vector2>();
        List<Vector2> linkEnds = new List<Vector2>();
        foreach (CommandData linkData in links)
        {
            linkStarts.Add(linkData.GetVector2("start"));
            linkEnds.Add(linkData.GetVector2("end"));
        }
        LinkStarts = new ReadonlyList<Vector2>(linkStarts);
        LinkEnds = new ReadonlyList<Vector2>(linkEnds);
    }

	private Dictionary<string, Vector2> _posOnScreen;
    public readonly ReadonlyList<Vector2> LinkStarts;
    public readonly ReadonlyList<Vector2> LinkEnds;

	/// <summary>
	/// An unknown name is logged and returns Vector2.zero, which callers cannot tell apart from a
	/// science placed at the origin.
	/// </summary>
	public Vector2 GetPos(string name)
	{
		Vector2 result;
		if (_posOnScreen.TryGetValue(name, out result))
		{
			return result;
		}
		Debug.Log("Science " + name + " not found in visualization config");
		return Vector2.zero;
	}
}
