/*
 * Builds the player's news list from three sources: letters in the NEWS mailbox of a mail server
 * response, news entries from the client config aimed at the player's portal, and incoming robbery
 * events from the event service. Letter text may be Base64-encoded JSON with one section per
 * language. Each item's read state comes from a comma-separated id list kept in PlayerPrefs under
 * the player's name. If any item is unread, the news window opens once popups are ready and no
 * tutorial has run for five seconds. OnLogin must run before mail arrives, because OnMailReceived
 * uses NewsModel.Instance.
 */
using Astrolords.Datatypes;
using AstroLords.Config;
using AstroLords.Domain.Events;
using AstroLords.Player;
using AstroLords.Tutorial;
using AstroLords.UI.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Services;
using UnityEngine;
using Assets.Scripts.Utilities;

namespace AstroLords.News
{
  public class NewsController
  {
    /// <summary>
    /// Only letters whose "theme" equals this value are taken from the mailbox.
    /// </summary>
    public const string NewsTheme = "News";
    public const MailBoxType NewsMailBox = MailBoxType.NEWS;
    
    static public string[] MailLocalizationsList = { "RU", "RU_GAMEXP", "RU_STEAM", "RU_PLAYVISION", "EN", "DE", "FR" };

    static public void OnLogin()
    {
      NewsModel.Create();
    }

    static public void OnLogout()
    {
      NewsModel.Destroy();
    }

    /// <summary>
    /// Rebuilds the model on every mail response: it trims the read list, clears both lists, adds
    /// mailbox letters and config news to the news list, and adds robbery events last. On a server
    /// error it returns right after clearing, so the model stays empty and no window is scheduled.
    /// </summary>
    static public void OnMailReceived(CommandData responseData, CommandData requestData)
    {
      ClampViewedCount();
      NewsModel.Instance.Clear();

      if (!string.IsNullOrEmpty(NetworkCommandsProcessor.GetError(responseData)))
        return;

      CommandData datatypes = responseData.GetCommandData("data").GetCommandData("mailBoxes");
      // When the response has no NEWS mailbox, config news is skipped as well and only robbery
      // events are added.
      if (!datatypes.ContainsKey(((int)MailBoxType.NEWS).ToString()))
      {
        OnNewsReceivedFromMail();
        return;
      }

      ArrayList newsItems = datatypes.GetCommandData(((int)MailBoxType.NEWS).ToString()).GetArray("items");

      // Letters with another theme are ignored, and a letter whose text fails to parse is dropped
      // without any error.
      foreach (CommandData data in newsItems)
      {
        string theme = data.GetString("theme");
        if (NewsTheme != theme)
          continue;

        // The server letterId is both the model id and the key looked up in the read list.
        var id = data.GetString("letterId");
        bool isViewed = GetViewed(id);
        var date = data.GetLong("date");

        ConfigurableSprite icoInList;
        ConfigurableSprite icoInText;
        ConfigurableSprite icoBig;

        string title;
        string text;
        List<string> replayNames;
        List<string> replayIds;
        List<string> replayDecorations;
        string profileUsername;

        var isParsed = ParseNewsTags(data.GetString("text"), out title, out text, out replayNames, out replayIds, out replayDecorations, out icoInList, out icoInText, out icoBig, out profileUsername);
        if (isParsed)
        {
          var newsItemModel = new NewsItemModel(text, title, date, isViewed, id, replayNames, replayIds, replayDecorations, icoInList, icoInText, icoBig, profileUsername);
          NewsModel.Instance.Add(newsItemModel, true);
        }
      }

      // Config entries are parsed directly from their data, with no Base64 step and no language
      // section lookup.
      var newsDatas = ConfigNews.Instance.GetNewsDatas();
      
      foreach (CommandData newsData in newsDatas)
      {
        var destinationPortals = newsData.GetArray("DestinationPortals");
        bool portalIsDestination = false;
        // An entry counts only if one of its DestinationPortals strings equals
        // PlayerModel.Portal.ToString().
        foreach (string portal in destinationPortals)
        {          
          if (portal == PlayerModel.Portal.ToString())
          {
            portalIsDestination = true;
            break;
          }
        }
        if (!portalIsDestination)
          continue;

        // Config news has no letter id, so its Date, written as a decimal string, serves as the id
        // and read-list key. Two entries with the same date share one read state.
        var date = newsData.GetLong("Date");
        var id = date.ToString();
        bool isViewed = GetViewed(id);

        string title;
        string text;
        List<string> replayNames;
        List<string> replayIds;
        List<string> replayDecorations;
        string profileUsername;
        ConfigurableSprite icoInList;
        ConfigurableSprite icoInText;
        ConfigurableSprite icoBig;
        ParseNewsTagsOneLocalization(newsData, out title, out text, out replayNames, out replayIds, out replayDecorations, out icoInList, out icoInText, out icoBig, out profileUsername);

        var newsItemModel = new NewsItemModel(text, title, date, isViewed, id, replayNames, replayIds, replayDecorations, icoInList, icoInText, icoBig, profileUsername);
        NewsModel.Instance.Add(newsItemModel, true);
      }

      // This runs after both sources are added, so the unread check sees all of them.
      OnNewsReceivedFromMail();
    }

    /// <summary>
    /// Returns true when the text parses as JSON and has a "text" field, either in the section for
    /// the client language key or at the top level. The text is first decoded as Base64 UTF-8. If
    /// decoding throws, the string is used unchanged, so plain JSON also works.
    /// </summary>
    static bool ParseNewsTags(string messageText, out string title, out string text, out List<string> replayNames, out List<string> replayIds, out List<string> replayDecorations,
      out ConfigurableSprite icoInList, out ConfigurableSprite icoInText, out ConfigurableSprite icoBig, out string profileUsername)
    {
      CommandData parsedData = null;

      try
      {
        messageText = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(messageText));
      }
      catch (Exception)
      {
      }

      try
      {
        parsedData = CommandDataConverter.FromJsonStringToCommandData(messageText, "Error parsing news text");

        var language = AppGlobalVariables.ClientLanguage;

        // Builds a localization key such as "RU_GAMEXP". ForRALMETEC adds "_RALMETEC" to any language, and
        // after that the later RU checks no longer match.
        if (language == "RU" && AppGlobalVariables.ForGameXP)
          language += "_GAMEXP";

        if (language == "RU" && AppGlobalVariables.ForPlayVision)
          language += "_PLAYVISION";

        if (AppGlobalVariables.ForRALMETEC)
            language += "_RALMETEC";

        if (language == "RU" && AppGlobalVariables.ForSteam)
          language += "_STEAM";

        bool isParsed = false;
        // If the JSON has a section named by the built key, such as "RU_STEAM", that section is
        // parsed. Otherwise the top-level object is read as a single localization.
        if (parsedData.ContainsKey(language))
          isParsed = ParseNewsTagsOneLocalization(parsedData.GetCommandData(language), out title, out text, out replayNames, out replayIds, out replayDecorations, out icoInList, out icoInText, out icoBig, out profileUsername);
        else
          isParsed = ParseNewsTagsOneLocalization(parsedData, out title, out text, out replayNames, out replayIds, out replayDecorations, out icoInList, out icoInText, out icoBig, out profileUsername);

        if (!isParsed)
          return false;
      }
      catch
      {
        // The out parameters must be assigned on this path, so every one of them is set to null.
        title = null;
        text = null;
        replayNames = null;
        replayIds = null;
        replayDecorations = null;
        icoInList = null;
        icoInText = null;
        profileUsername = null;
        icoBig = null;
      }

      // A JSON parse failure leaves parsedData null, so the method returns false.
      if (parsedData == null)
        return false;


      return true;
    }

    /// <summary>
    /// Reads one localization object; a missing "text" returns false with every output null.
    /// Replays come from an optional single "replayId", which gets an empty name and decoration,
    /// followed by the entries of the "replays" array. The three lists therefore always have equal
    /// length, and index i describes one replay. For example, replayId "r1" plus one entry {id
    /// "r2", name "Final"} gives ids ["r1","r2"] and names ["","Final"].
    /// </summary>
    static bool ParseNewsTagsOneLocalization(CommandData data, out string title, out string text, out List<string> replayNames, out List<string> replayIds, out List<string> replayDecorations, 
      out ConfigurableSprite icoInList, out ConfigurableSprite icoInText, out ConfigurableSprite icoBig, out string profileUsername)
    {
      if (!data.ContainsKey("text"))
      {
        title = null;
        text = null;
        replayNames = null;
        replayIds = null;
        replayDecorations = null;
        icoInList = null;
        icoInText = null;
        profileUsername = null;
        icoBig = null;
        return false;
      }

      title = data.GetString("title");
      text = data.GetString("text");

      replayNames = new List<string>();
      replayIds = new List<string>();
      replayDecorations = new List<string>();

      if (data.ContainsKey("replayId"))
      {
        replayIds.Add(data.GetString("replayId"));
        replayNames.Add(string.Empty);
        replayDecorations.Add(string.Empty);
      }

      if (data.ContainsKey("replays"))
      {
        ArrayList replaysArray = data.GetArray("replays");
        foreach (CommandData replayData in replaysArray)
        {
          replayIds.Add(replayData.GetString("id"));
          replayNames.Add(replayData.GetString("name"));
          // A missing decoration becomes an empty string, which keeps the lists aligned.
          replayDecorations.Add(replayData.GetString("battleDecorations", string.Empty));
        }
      }

      // Each icon is optional, and a missing key leaves it null.
      if (data.ContainsKey("icoInList"))
        icoInList = DeserializeIcon(data.GetCommandData("icoInList"));
      else
        icoInList = null;

      if (data.ContainsKey("icoInText"))
        icoInText = DeserializeIcon(data.GetCommandData("icoInText"));
      else
        icoInText = null;

      if (data.ContainsKey("icoBig"))
        icoBig = DeserializeIcon(data.GetCommandData("icoBig"));
      else
        icoBig = null;

      if (data.ContainsKey("profileUsername"))
        profileUsername = data.GetString("profileUsername");
      else
        profileUsername = null;

      return true;
    }

    /// <summary>
    /// Builds a sprite descriptor from an icon object. Without "spriteName" it returns null; a
    /// missing atlas or URL is passed on as null.
    /// </summary>
    static ConfigurableSprite DeserializeIcon(CommandData data)
    {
      if (!data.ContainsKey("spriteName"))
        return null;

      var spriteName = data.GetString("spriteName");

      string spriteAtlas;
      if (data.ContainsKey("spriteAtlas"))
        spriteAtlas = data.GetString("spriteAtlas");
      else
        spriteAtlas = null;

      string spriteURL;
      if (data.ContainsKey("spriteURL"))
        spriteURL = data.GetString("spriteURL");
      else
        spriteURL = null;

      return new ConfigurableSprite(spriteName, spriteAtlas, spriteURL);
    }

    /// <summary>
    /// Both the early and the full path of OnMailReceived end here, so robbery events are added and
    /// the unread check runs in every case except a server error.
    /// </summary>
    static void OnNewsReceivedFromMail()
    {
      InitNewsFromEvents();
      OnNewsInited();
    }

    /// <summary>
    /// Walks the event list from last to first and adds each incoming robbery event to the
    /// special-events list, which is not sorted. The special list therefore holds these events in
    /// reverse service order. Each event gets fixed list and big icons, no in-text icon, the
    /// event's username as profile, and its battle id as one unnamed replay.
    /// </summary>
    static void InitNewsFromEvents()
    {
      for (int i = EventService.instance.Events.Count - 1; i >= 0; i--)
      {
        var robberyEvent = EventService.instance.Events[i] as IncomingRobberyEventInfo;
        if (robberyEvent == null)
          continue;

        var eventItemData = EventsController.getEventItemDataByItem(robberyEvent);

        var text = eventItemData.localizationInfo.Description;
        var title = eventItemData.localizationInfo.Title;
        // The read state is looked up by eventInfo.id, but the item stores robberyEvent.id. These are
        // assumed to be the same value.
        bool isViewed = GetViewed(eventItemData.eventInfo.id);
        var id = robberyEvent.id;
        var date = robberyEvent.time;
        var replayId = robberyEvent.battleId;

        var newsItemModel = new NewsItemModel(text, title, date, isViewed, id, new List<string> { string.Empty }, new List<string> { replayId }, new List<string> { string.Empty }, new ConfigurableSprite("military", "MainGUIAtlas", string.Empty), null, new ConfigurableSprite("news_events", "MissionsAtlas", string.Empty), robberyEvent.username);
        NewsModel.Instance.Add(newsItemModel, false);
      }
    }

    /// <summary>
    /// The window is scheduled only when an item in either list is unread. The coroutine starts
    /// only after GameController reports that popups are ready.
    /// </summary>
    static void OnNewsInited()
    {
      if (NewsModel.Instance.UnviewedExist)
      {
        GameController.Instance.WaitForPopupsInitedAndCall(() =>
        {
          MonoBehaviourInstance.Instance.StartCoroutine(ShowingNewsIfNoTutorialDetecting());
        });
      }
    }

    /// <summary>
    /// Sums Time.deltaTime once per frame until about five seconds have passed. If a tutorial is
    /// playing on any checked frame, the window is not shown for this batch. After the wait, it
    /// still skips showing during a scene change or once a battle has been entered.
    /// </summary>
    static IEnumerator ShowingNewsIfNoTutorialDetecting()
    {
      float elapsedWithoutTutorial = 0;
      while (elapsedWithoutTutorial < 5)
      {
        if (TutorialController.IsPlaying)
          yield break;

        elapsedWithoutTutorial += Time.deltaTime;
        yield return new WaitForEndOfFrame();
      }
      if (Scene.IsSceneChanging || BattleClient.BattleEntered)
        yield break;

      NewsView.Show();
    }

    /// <summary>
    /// The read list is stored per player name, so players on the same device keep separate lists;
    /// for example, player "Nova" uses "Nova_ReadLetters".
    /// </summary>
    static string PrefsKey
    {
      get { return PlayerModel.CurrPlayerName + "_ReadLetters"; }
    }

    /// <summary>
    /// Keeps only the last 50 ids, which are the newest because SetViewed appends. For example,
    /// with 53 stored ids the array length is 50, and i=0 reads index 0+53-50=3, so entries 0 to 2
    /// are dropped. Lists of 50 or fewer are written back unchanged.
    /// </summary>
    static void ClampViewedCount()
    {
      var prefsStr = PlayerPrefs.GetString(PrefsKey, string.Empty);
      var lettersReadALL = prefsStr.Split(new char[] { ',' });
      string[] clampedLetters = new string[Mathf.Min(lettersReadALL.Length, 50)];

      for (int i = 0; i < clampedLetters.Length; i++)
        clampedLetters[i] = lettersReadALL[i + lettersReadALL.Length - clampedLetters.Length];

      prefsStr = string.Join(",", clampedLetters);
      PlayerPrefs.SetString(PrefsKey, prefsStr);
    }

    /// <summary>
    /// Matches whole entries only, after splitting the stored string on commas.
    /// </summary>
    static bool GetViewed(string id)
    {
      var prefsStr = PlayerPrefs.GetString(PrefsKey, string.Empty);
      var lettersRead = prefsStr.Split(new char[] { ',' });

      foreach (string letter in lettersRead)
        if (letter == id)
          return true;

      return false;
    }

    /// <summary>
    /// Ignores null or empty ids, and returns before writing if the id is already stored, so each
    /// id appears once.
    /// </summary>
    static void SetViewed(string id)
    {
      if (string.IsNullOrEmpty(id))
        return;

      var prefsStr = PlayerPrefs.GetString(PrefsKey, string.Empty);
      var lettersRead = prefsStr.Split(new char[] { ',' });

      // The new array is one slot longer; old entries are copied and the new id goes last, which
      // is the order ClampViewedCount depends on.
      var lettersReadNew = new string[lettersRead.Length + 1];

      for (int i = 0; i < lettersRead.Length; i++)
      {
        if (lettersRead[i] == id)
          return;

        lettersReadNew[i] = lettersRead[i];
      }

      lettersReadNew[lettersReadNew.Length - 1] = id;

      prefsStr = string.Join(",", lettersReadNew);
      PlayerPrefs.SetString(PrefsKey, prefsStr);
    }

    /// <summary>
    /// Does nothing for unknown or already read ids. Ids found in the news list, including config
    /// news, are sent with the mail set-checked command and the NEWS mailbox type. Special-event
    /// ids are sent with the set-event-viewed command. Prefs, model and OnComplete are updated at
    /// once, without waiting for the reply, whose handler only shows an error if there is one.
    /// </summary>
    static public void SetNewsItemViewed(string id, Action OnComplete)
    {
      var item = NewsModel.Instance.GetNews(id);
      if (item == null || item.Viewed)
        return;

      bool isLetter = NewsModel.Instance.GetNews(id, true) != null;
      CommandData request;
      if (isLetter)
      {
        request = new CommandData(ServerCommand.InternalMailSetChecked);
        request.SetString("letterId", id);
        request.SetInt("mailBoxTypeId", (int)NewsMailBox);
      }
      else
      {
        request = new CommandData(ServerCommand.SetEventViewed);
        ArrayList idsList = new ArrayList();
        idsList.Add(id);
        request.SetArray("events", idsList);
      }

      NetworkCommandsProcessor.SendToServer(request, new NetworkCommands.SendToServerResponseDelegate(
        (responseData, requestData) => NetworkCommandsProcessor.ShowErrorIfExists(responseData)));

      SetViewed(id);
      NewsModel.Instance.SetNewsViewed(id);
      if (OnComplete != null)
        OnComplete();
    }

  }
}
