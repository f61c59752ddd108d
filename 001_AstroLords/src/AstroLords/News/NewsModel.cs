/*
 * Stores news items for the session, created on login and dropped on logout. It keeps two lists
 * chosen by a bool flag: the news list (mail letters and config news) and the special-events list.
 * The news list stays sorted newest first, while special events keep insertion order. Id lookups
 * search news first and then special events.
 */
using System.Collections.Generic;

namespace AstroLords.News
{
  public class NewsModel
  {
    List<NewsItemModel> _news;
    List<NewsItemModel> _specialEvents;

    NewsModel()
    {
      _news = new List<NewsItemModel>();
      _specialEvents = new List<NewsItemModel>();
    }

    public static NewsModel Instance {get; private set;}

    public static void Create()
    {
      Instance = new NewsModel();
    }

    public static void Destroy()
    {
      Instance = null;
    }

    public void Clear()
    {
      _news.Clear();
      _specialEvents.Clear();
    }

    /// <summary>
    /// Here and in the other flag overloads, true selects the news list and false the
    /// special-events list.
    /// </summary>
    public int NewsCount(bool newsOrSpecialEvents)
    {
      return newsOrSpecialEvents ? _news.Count : _specialEvents.Count;
    }

    public NewsItemModel GetNews(int ind, bool newsOrSpecialEvents)
    {
      return newsOrSpecialEvents ? _news[ind] : _specialEvents[ind];
    }

    public void Add(NewsItemModel item, bool newsOrSpecialEvents)
    {
      if (newsOrSpecialEvents)
      {
        _news.Add(item);
        // Sorting after every add keeps descending Date order; for example, dates added as 5, 9, 7
        // end up as 9, 7, 5.
        _news.Sort((NewsItemModel news1, NewsItemModel news2) =>
        {
          return news2.Date.CompareTo(news1.Date);
        });
      }
      else
        _specialEvents.Add(item);
    }

    public bool UnviewedExist
    {
      get
      {
        foreach (NewsItemModel news in _news)
          if (!news.Viewed)
            return true;

        foreach (NewsItemModel news in _specialEvents)
          if (!news.Viewed)
            return true;

        return false;
      }
    }

    public NewsItemModel GetNews(string id)
    {
      var res = GetNews(id, true);
      if (res == null)
        return GetNews(id, false);
      return res;
    }

    /// <summary>
    /// Linear search that returns the first item with a matching id, or null.
    /// </summary>
    public NewsItemModel GetNews(string id, bool newsOrSpecialEvents)
    {
      if (newsOrSpecialEvents)
      {
        foreach (NewsItemModel news in _news)
          if (news.Id == id)
            return news;
      }
      else
      {
        foreach (NewsItemModel news in _specialEvents)
          if (news.Id == id)
            return news;
      }

      return null;
    }

    public void SetNewsViewed(string id)
    {
      var item = GetNews(id);
      if (item == null)
        return;

      item.Viewed = true;
    }
  }
}
