/*
 * Holds one news item for the list and the detail view: text, title, date, id, replay lists and
 * optional icons, all fixed at construction. Only the read flag changes, through Viewed.
 */
using System.Collections.Generic;

namespace AstroLords.News
{
  public class NewsItemModel
  {
    public readonly string Text;
    public readonly string Title;
    public readonly long Date;
    public readonly string Id;
    /// <summary>
    /// Replay names, ids and decorations are parallel lists, so index i in each describes the same
    /// replay.
    /// </summary>
    public readonly List<string> ReplayNames;
    public readonly List<string> ReplayIds;
    public readonly List<string> ReplayDecorations;
    public readonly ConfigurableSprite IconInList;
    public readonly ConfigurableSprite IconInText;
    public readonly ConfigurableSprite IconBig;
    public readonly string ProfileUsername;
    bool _viewed;

    public NewsItemModel(string text, string title, long date, bool viewed, string id, List<string> replayNames, List<string> replayIds, List<string> replayDecorations,
      ConfigurableSprite iconInList, ConfigurableSprite iconInText, ConfigurableSprite iconBig, string profileUsername)
    {
      Text = text;
      Title = title;
      Date = date;
      Id = id;
      _viewed = viewed;
      ReplayIds = replayIds;
      ReplayNames = replayNames;
      ReplayDecorations = replayDecorations;
      IconInList = iconInList;
      IconInText = iconInText;
      IconBig = iconBig;
      ProfileUsername = profileUsername;
    }

    public bool Viewed
    {
      get { return _viewed; }
      set { _viewed = value; }
    }
  }
}
