/*
 * Static helpers for the game client's UI and data layers: timestamp conversion that delegates to
 * AppGlobalVariables, lookups of the current player's bases, buffs and resources through
 * PlayerModel.CurrPlayer, and NGUI view management for paged and endlessly scrolling lists. The
 * scrolling helpers share a caller-owned offset, passed by ref, and a list of pooled views that
 * are reused rather than destroyed. UpdateEndlessScrollItems rebuilds everything,
 * UpdateEndlessScroll recycles views as the panel moves, and both place views through SetLocalPos.
 * Pair, Trio and ArrayUtils are small generic containers and array helpers used elsewhere.
 */
using Astrolords.Datatypes;
using Assets.Scripts.Base;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Common;
using Assets.Scripts.Common.RespawnManager;
using Assets.Scripts.Coupling.GameServices;
using Assets.Scripts.Loading;
using Assets.Scripts.AstroLords.Config;
using AstroLords.AchievementEngine;
using AstroLords.Admin.Components;
using AstroLords.Admiralty;
using AstroLords.AI;
using AstroLords.ArmyCampaign;
using AstroLords.Base;
using AstroLords.BaseEngagement;
using AstroLords.Bases;
using AstroLords.BattleEngine;
using AstroLords.BuffEngine;
using AstroLords.Buffs;
using AstroLords.Buildings.Logic;
using AstroLords.CityCampaign;
using AstroLords.Common;
using AstroLords.Common.ErrorHandling;
using AstroLords.Config;
using AstroLords.Datatypes;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Drops.Model;
using AstroLords.MilitaryLaw;
using AstroLords.Network;
using AstroLords.Player;
using AstroLords.Scenes;
using AstroLords.Services;
using AstroLords.Views;
using com.espertech.esper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

using CommandType = requests.CommandTypes;
using Hashtable = System.Collections.Hashtable;

// UTILS CLASS

public static class AppUtils
{
    #region COMMANDS
    public static string idKey
    {
        get { return "id"; }
    }

    /// <summary>
    /// Reads the value as an int and returns its decimal text, so ids travel as strings even though
    /// CommandData stores them as ints.
    /// </summary>
    public static string getIdByCommandData(CommandData data, string key = "id")
    {
        return data.GetInt(key).ToString();
    }

    /// <summary>
    /// int.Parse throws a FormatException for non-numeric text and an OverflowException outside the
    /// int range.
    /// </summary>
    public static void setIdByCommandData(CommandData data, string key, string value)
    {
        data.SetInt(key, int.Parse(value));
    }

    #endregion
    #region TIME

    public static DateTime dateByTimestamp(long timestamp)
    {
        // long.MaxValue is treated as a "no time" marker and mapped to timestamp 0 before
        // conversion.
        timestamp = (timestamp == long.MaxValue) ? 0 : timestamp;
        return AppGlobalVariables.DateByTimestamp(timestamp);
    }

    public static DateTime dateByTimestampWithoutZone(long timestamp)
    {
        timestamp = (timestamp == long.MaxValue) ? 0 : timestamp;
        return AppGlobalVariables.DateByTimestampWihtoutZoneOffset(timestamp);
    }

    /// <summary>
    /// Turns milliseconds into a DateTime counted from DateTime.MinValue rather than from the Unix
    /// epoch, so the result is a duration read as a time of day: 90000 ms gives 1 minute 30 seconds
    /// past MinValue.
    /// </summary>
    public static DateTime timeByTimestampWithoutZone(long timestamp)
    {
        timestamp = (timestamp == long.MaxValue) ? 0 : timestamp;

        return new DateTime(TimeSpan.FromMilliseconds(timestamp).Ticks);
    }

    public static long ticksByTimestamp(long timestamp)
    {
        return AppGlobalVariables.TicksByTimestamp(timestamp);
    }

    public static DateTime localTime
    {
        get { return AppGlobalVariables.ShownTime; }
    }

    public static DateTime serverTime
    {
        get { return AppGlobalVariables.ServerTime; }
    }

    public static long serverTick
    {
        get { return AppGlobalVariables.ServerTick; }
    }

    public static long localTicksByTimestamp(long timestamp)
    {
        return AppGlobalVariables.LocalTicksByTimestamp(timestamp);
    }

    public static DateTime localDateByTimestamp(long timestamp)
    {
        return AppGlobalVariables.LocalDateByTimestamp(timestamp);
    }

    #endregion

   
    public static void updateCash()
    {
        // Sends GetCashInfo through the UI responder path with no callback; the result is handled
        // wherever that command applies its response.
        AstroLords.Commands.Command.ExecuteWithUIResponder(new AstroLords.Commands.Login.GetCashInfo(), null);
    }

    /// <summary>
    /// Expects at least two strings and parses the second as a base index, so {"x", "3"} returns
    /// the user base with index 3; a missing or non-numeric second entry or an unknown index gives
    /// null.
    /// </summary>
    public static BaseInfo baseByPredicateStrings(string[] BuffStrings)
    {
        if (null == BuffStrings || BuffStrings.Length < 2) return null;

        int increaseProductionBase = -1;
        if (!int.TryParse(BuffStrings[1], out increaseProductionBase)) return null;

        foreach (var baseC in AppGlobalVariables.AllUserBases)
		{
            if (baseC.index.Equals(increaseProductionBase)) return baseC;
        }

        return null;
    }


    public static BaseInfo GetBaseInfoByIndex(long baseIndex)
    { 
         foreach (var baseC in AppGlobalVariables.AllUserBases)
		{
            if (baseC.index.Equals(baseIndex)) return baseC;
        }

        return null;
     }

    /// <summary>
    /// Despite the name, matching is exact equality on Config.Name; with no current player or buff
    /// set the result is an empty list, never null.
    /// </summary>
    public static List<Buff> getBuffsContainsName(string name)
    {
        List<Buff> buffsResult = new List<Buff>();
        if (PlayerModel.CurrPlayer == null || PlayerModel.CurrPlayer.Buffs == null)
        {
            return buffsResult;
        }
        IEnumerable<Buff> buffs = PlayerModel.CurrPlayer.Buffs.GetBuffs();
        foreach (var buff in buffs)
        {
            if (buff.Config.Name == name)
            {
                buffsResult.Add(buff);
            }
        }

        return buffsResult;
    }

    public static void deductResourcesFromCurrentBase(EntityContainer container)
    {
        // Takes the base and player from whatever BaseView2 is currently showing, so it must only
        // be called while that view has a base loaded.
        container.SubtractFromPlayer(BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, false);
    }

    public static bool AssertBool(bool condition, string message)
    {
        return condition;
    }

    public static void Assert(bool condition, string errorMessage)
    {
    }


    public static bool AssertOnNull(object obj, string message)
    {
        return AssertBool(null == obj, message);
    }

    public static void logout()
    {
        LoginService.instance.logout();
    }

    #region Local settings and configurations

    public static string getUserLogin
    {
        get
        {
            // The stored login is upper-cased on every read; the stored value itself is left as
            // saved.
            return PlayerPrefs.GetString("username").ToUpper(); ;
        }
    }

    public static string getUserPass
    {
        get
        {
            return PlayerPrefs.GetString("password");
        }
    }

    #endregion









 
    public static List<ResourceInfo> getResourceBy(EntityType type, int quantity)
    {
        var containerInfo = new List<ResourceInfo>();
        containerInfo.Add(new ResourceInfo(type, quantity));
        return containerInfo;
    }

    public static void addResourcesForBase(long baseId, List<AstroLords.Domain.ResourceInfo> resources)
    {
        // Bases that are not BaseModel2, or do not exist, are skipped silently and nothing is
        // added.
        var baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId) as BaseModel2;
        if (null == baseModel) return;

        foreach (var res in resources)
        {
            baseModel.AddToEntitiesCountOnBase(res.type, res.quantity);
        }
    }

    public static void addResourcesForBase(long baseId, EntityContainer container)
    {
        if (null == container || null == container.Quantities)
            return;

        // The base comes from the argument but the player id comes from the currently shown player
        // in BaseView2.
        container.AddToPlayer(baseId, BaseView2.ShownPlayer.Id);
    }

    public static void addResourcesFromContainer(ref List<AstroLords.Domain.ResourceInfo> resources, EntityContainer container)
    {
        // Appends one ResourceInfo per entity type in the container; existing entries in the list
        // are kept, so duplicates of a type can appear.
        foreach (var entityType in container.Quantities.Keys)
        {
            resources.Add(new AstroLords.Domain.ResourceInfo(entityType, container.Quantities[entityType]));
        }
    }

    public static int entityCountByBase(long baseId, EntityType type)
    {
        return PlayerModel.CurrPlayer.EntitiesCount(type, baseId);
    }

    public static void changeEntitiesCountOnBase(long baseId, EntityType type, int quantity )
    {
        PlayerModel.CurrPlayer.ChangeEntitiesCount(type, quantity, baseId);
    }

    public static int entityCategoryCountByBase(BaseModel baseModel, EntityCategory category)
    {
        return PlayerModel.CurrPlayer.EntitiesCountByCategoryOnBase(category, baseModel.BaseId);
    }

    public static bool isExistCurrentUser
    {
        // A player whose name is null, empty or a single space counts as no current user.
        get { return AstroLords.Player.PlayerModel.CurrPlayer != null && !String.IsNullOrEmpty(AstroLords.Player.PlayerModel.CurrPlayer.Name) && !AstroLords.Player.PlayerModel.CurrPlayer.Name.Equals(" ");}
    }

    public static void ConvertServerBattleTypeToClient(string serverStyle)
    {
    }

    public static RespawnableMode ConvertServerRespawnableModeToClient(string serverStyle)
    {
	// Comparison is case-sensitive; any value other than the three known strings, including null
	// or lower case, falls back to Both.
	if (serverStyle == "TRUE")
	{
	    return RespawnableMode.True;
	}
	else if (serverStyle == "FALSE")
	{
		return RespawnableMode.False;
	}
	else if (serverStyle == "BOTH")
	{
	    return RespawnableMode.Both;
	}

	return RespawnableMode.Both;
    }

	public static List<string> GetURLsFromString(string text)
	{
		// Both ends must sit on a word boundary, so trailing punctuation such as a final full stop
		// is left out of the match; null text makes Matches throw ArgumentNullException.
		var urlRegex = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.IgnoreCase);
		var urls = new List<string>();
		foreach (Match match in urlRegex.Matches(text))
		{
			urls.Add(match.Value);
		}
		return urls;
	}

	public static void AdjustSpriteToMaxSize(UISprite sprite, float maxWidth, float maxHeight)
	{
		// The scale becomes the smaller of the requested maximum and the sprite's inner rectangle
		// on each axis; with no atlas sprite the maxima are used as they are.
		var atlasSprite = sprite.GetAtlasSprite();
		var width = maxWidth;
		var height = maxHeight;

		if (atlasSprite != null)
		{
			width = Mathf.Min(atlasSprite.inner.width, width);
			height = Mathf.Min(atlasSprite.inner.height, height);
		}

		sprite.transform.localScale = new Vector3(width, height, 1);
	}

	public static void ShowItemsPagedList<T>(
		int shownPage,
		int pageSize,
		int itemsCount,
		List<T> shownItems, T prefab,
		IRepositionable parent,
		System.Action<int, T> showItem) where T : MonoBehaviour
	{

		//Calculate how many item to view
		var shownItemsBeginInd = shownPage * pageSize;
		// Example: page 2, page size 10 and 25 items give begin 20, end min(30, 25) - 1 = 24 and
		// five views; page 3 gives end 24 below begin 30, so viewsCount is clamped to 0.
		var shownItemsEndInd = Math.Min((shownPage + 1) * pageSize, itemsCount) - 1;
		var viewsCount = Mathf.Max(0, shownItemsEndInd - shownItemsBeginInd + 1);

		// Views are numbered from 0 here, so list position i always shows item i +
		// shownItemsBeginInd.
		AdjustViewsCount<T>(shownItems, parent.GetGameObject(), prefab, viewsCount, true, 0);

		for (int i = 0; i < viewsCount; i++)
		{
			//Update all views
			showItem(i + shownItemsBeginInd, shownItems[i]);
		}

		//This monster call mean 4 things:
		// 1) Update bounds of views (it can be changed after changing fonts)
		// 2) Relocate them (it can be changed after changing bounds)
		// 3) Updates scrollbar (it can be changed after relocate)
		// 4) Resetting clipping positon for Panel to show views
		MonoBehaviourInstance.RepositionAfterSmallDelay(parent);
	}

	/// <summary>
	/// Adjust counts of <c>views</c>
	/// </summary>
	/// <typeparam name="T">Type of views</typeparam>
	/// <param name="views">Current views</param>
	/// <param name="viewsParent">Parent for new views if we need to create ones</param>
	/// <param name="viewsPrefab">Views prefab</param>
	/// <param name="count">Desired result count of views</param>
    /// <param name="sortedNames">Makes names of views sorted for NGUI</param>
    /// <param name="startInd">Start of the sorted list</param>
    public static void AdjustViewsCount<T>(this List<T> views, GameObject viewsParent, T viewsPrefab, int count, bool sortedNames = false, int startInd = 0) where T : MonoBehaviour
	{
		AppUtils.Assert(count >= 0, "Count can't be negative");

        // Delete all null pointer in views (couse they are deleted directly)
        bool removedNull = false;

        // Unity's overloaded null check also catches views whose objects were destroyed; i is
        // stepped back after each RemoveAt so the element that slides into the slot is checked
        // too.
        for (int i = 0; i < views.Count; i++)
        {
            if (views[i] != null && views[i].gameObject != null)
            {
                continue;    
            }
            views.RemoveAt(i);
            i--;
            removedNull = true;
        }


        // If something was removed, we need to resort them
        // (Cause sorting is O(n*n), we will do it once after all operations)
        if (removedNull) RenameItems(views, startInd);


		// Surplus views are only deactivated and stay in the list for reuse; views are never
		// destroyed here.
		if (count != views.Count)
		{
			if (count < views.Count)
			{
				//Remove other views
				for (int i = count; i < views.Count; i++)
				{
					views[i].gameObject.SetActive(false);
				}
			}
			else
			{
				//Add more views
				for (int i = views.Count; i < count; i++)
				{
					//new view
					var item = NGUITools.AddChild(viewsParent, viewsPrefab.gameObject, true);
                    // Names get a four-digit prefix so NGUI sorts by name in creation order;
                    // views.Count grows each pass, so with three views and startInd 0 the new ones
                    // become "0004 ...", "0005 ..." and so on.
                    if(sortedNames)
					    item.name = string.Format("{0} {1}", (views.Count + 1 + startInd).ToString("D4"), item.name);
					
                    views.Add(item.GetComponent<T>());
				}
			}
		}

		//activate all views
		for (int i = 0; i < count; i++)
		{
			// Activation covers reused views that an earlier smaller count had deactivated.
			views[i].gameObject.SetActive(true);
		}
	}

    static void RenameItems<T>(List<T> views, int startInd) where T : MonoBehaviour
    {
        for (int i = 0; i < views.Count; i++)
        {
            // Renamed views get only the four-digit index, starting at startInd, without the
            // prefab name that new views keep.
            views[i].gameObject.name = GetItemName(i + startInd);
        }
    }

    static string GetItemName(int ind)
    {
        return ind.ToString("D4");
    }

	public static void ResetEndlessScroll(UIDraggablePanel panel, ref int currOffset)
	{
		currOffset = 0;
		panel.ResetPosition();
	}

	public static void UpdateEndlessScrollItems<ModelType, ViewType>(
		List<ModelType> items, List<ViewType> views, System.Action<ModelType, ViewType> setView, ViewType prefab,
		UIDraggablePanel panel, UIGrid grid, ref int currOffset, int pageSize,
		bool vertical, UISprite startScrollHelper, UISprite endScrollHelper
		) where ViewType : MonoBehaviour
	{
		// The grid is disabled so its own repositioning does not override the manual positions set
		// by SetLocalPos.
		grid.enabled = false;

		// An offset past the end, for example after the item list shrank, snaps the scroll back to
		// the start.
		if (currOffset >= items.Count)
		{
			ResetEndlessScroll(panel, ref currOffset);
		}

		for (int i = 0; i < views.Count; i++)
		{
			// On the first missing view the entry is removed and the loop stops, leaving later
			// views untouched in this pass.
			if (views[i] == null)
			{
				views.RemoveAt(i);
				break;
			}
			//Reset positions of views to other
			SetLocalPos(views[i].transform, prefab.transform, grid, i + currOffset, vertical);

			if (i + currOffset < items.Count)
			{
				views[i].gameObject.SetActive(true);
				setView(items[i + currOffset], views[i]);
			}
			else
			{
				views[i].gameObject.SetActive(false);
			}
		}


		UpdateEndlessScroll(items, views, setView, prefab, 
            panel, grid, ref currOffset, pageSize, vertical);

		//Set start and end centers 
		if (startScrollHelper != null) SetLocalPos(startScrollHelper.transform, prefab.transform, grid, 0, vertical);
		if (endScrollHelper != null)
		{
			// The helper sprites mark the slots of the first and last item, so the panel's scroll
			// bounds span the whole list even though only a window of views exists.
			SetLocalPos(endScrollHelper.transform, prefab.transform, grid, Mathf.Max(0, items.Count - 1), vertical);
		}
	}

	public static void UpdateEndlessScroll<ModelType, ViewType>(
		List<ModelType> items, List<ViewType> views,
		System.Action<ModelType, ViewType> setView,
		ViewType prefab,
		UIDraggablePanel panel,
		UIGrid grid,
		ref int currOffset,
		int pageSize,
		bool vertical,
        bool force=false
		) where ViewType : MonoBehaviour
	{
        // Example: 50 items, offset 0, page size 12 give endInd 11 and 12 managed views; near the
        // end, offset 45 gives endInd 49 and 5.
        int endInd = Mathf.Min(items.Count - 1, currOffset + pageSize - 1);
		int managedCount = endInd - currOffset + 1;

		// Views are only added here, never removed, unless force is set, in which case the pool is
		// resized to exactly managedCount.
		if (managedCount > views.Count || force)
		{
			AdjustViewsCount(views, grid.gameObject, prefab, managedCount, false, currOffset);
			for (int i = 0; i < managedCount; i++)
			{
				SetLocalPos(views[i].transform, prefab.transform, grid, i + currOffset, vertical);
				setView(items[i + currOffset], views[i]);
			}
		}

        if (items.Count == 0)
            return;

		// Measures how far the first view has drifted from the prefab's home position once the
		// panel's own movement is added.
		var posOffset = panel.transform.localPosition + views[0].transform.localPosition - prefab.transform.localPosition;

		// Vertical lists count rows moved up (positive y); horizontal lists count columns moved
		// left (negative x). Example: cellHeight 100 and offset y 250 give 2 lines forward.
		int moveLines = vertical ?
			Mathf.FloorToInt(posOffset.y / grid.cellHeight) :
			Mathf.FloorToInt(-posOffset.x / grid.cellWidth);

		// A maxPerLine of 0 means one unbounded line in NGUI, so it is treated as one item per
		// line.
		int countInLine = Mathf.Max(1, grid.maxPerLine);

		// Each pass moves by exactly one line in either direction, so the loop always ends; when
		// the edge is reached the line is consumed without moving any views.
		while (moveLines != 0)
		{
			if (moveLines > 0)
			{
				// Forward recycling stops once the last item is already covered by the view
				// window.
				if (currOffset < items.Count - views.Count)
				{
					//Moving last view to begin
					int newInd = currOffset + views.Count;
					int oldInd = currOffset;
					// The first line of views moves past the end of the window and currOffset
					// advances by one line.
					SwitchView(newInd, oldInd, countInLine, items, views, setView, prefab, grid, currOffset, vertical);
					
                    //Update Information
                    currOffset = currOffset + countInLine;
				}
				moveLines--;
			}

			if (moveLines < 0)
			{
				if (currOffset > 0)
				{
					//Moving first view to end
					int newInd = currOffset - countInLine;
					int oldInd = currOffset + views.Count - countInLine;
					// The last line of views moves in front of the window and currOffset goes back
					// by one line.
					SwitchView(newInd, oldInd, countInLine, items, views, setView, prefab, grid, currOffset, vertical);

                    //Update Information
                    currOffset = currOffset - countInLine;
				}
				moveLines++;
			}
		}
	}

	/// <summary>
	/// Moves countInLine views at list position oldInd - currOffset to the other end of the list,
	/// then places them at item slots newInd onward and fills or hides them.
	/// </summary>
	static void SwitchView<ModelType, ViewType>(int newInd, int oldInd, int countInLine,
		List<ModelType> items, List<ViewType> views,
		System.Action<ModelType, ViewType> setView,
		ViewType prefab, UIGrid grid, int currOffset, bool vertical
		) where ViewType : MonoBehaviour
	{
		var switchViews = new List<ViewType>();

		//We need to preserve so veiws not to destroy when we remove them from list and then add again
		for (int i = 0; i < countInLine; i++)
		{
			switchViews.Add(views[oldInd - currOffset + i]);
		}

		//Remove views from list
		for (int i = 0; i < countInLine; i++)
		{
			// Removing at the same position repeatedly works because each removal shifts the next
			// view into that slot.
			views.RemoveAt(oldInd - currOffset);
		}

		//Add them back in other side
		for (int i = 0; i < countInLine; i++)
		{
			if (newInd > oldInd)
			{
				views.Add(switchViews[i]);
			}
			else
			{
				// Each Insert at 0 puts the view in front of the previous one, so the moved line
				// is reversed in list order; positions still follow switchViews order.
				views.Insert(0, switchViews[i]);
			}
		}

		//Set new positions
		for (int i = 0; i < countInLine; i++)
		{
			int viewInd = newInd + i;
			SetLocalPos(switchViews[i].transform, prefab.transform, grid, viewInd, vertical);
			// Slots outside the item range, which can occur at either edge, are hidden instead of
			// filled.
			if (viewInd >= 0 && viewInd < items.Count)
			{
				switchViews[i].gameObject.SetActive(true);
				setView(items[viewInd], switchViews[i]);
			}
			else
			{
				switchViews[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Maps a linear item index to a grid cell offset from the prefab: vertical lists fill rows
	/// left to right downward, horizontal lists fill columns bottom to top rightward. Example with
	/// 3 per line and index 7: vertical gives column 1, row 2, horizontal gives column 2, row 1.
	/// </summary>
	static void SetLocalPos(Transform repositionedView, Transform prefab, UIGrid grid, int i, bool vertical)
	{
		int countInLine = Mathf.Max(1, grid.maxPerLine);

		if (vertical)
		{
			int uposx = i % countInLine;
			int uposy = i / countInLine;

			repositionedView.localPosition = prefab.localPosition + new Vector3(grid.cellWidth * uposx, -grid.cellHeight * uposy, 0);
		}
		else
		{
			int uposx = i / countInLine;
			int uposy = i % countInLine;

			repositionedView.localPosition = prefab.localPosition + new Vector3(grid.cellWidth * uposx, grid.cellHeight * uposy, 0);
		}
        // Naming by index keeps NGUI's name-based ordering in line with item order.
        repositionedView.name = GetItemName(i);
	}

    public static int ContainsCount(List<long> list, long item)
    {
        int res = 0;
        foreach (var t in list)
        {
            if (t == item) res++;
        }
        return res;
    }

	public static void HugeLog(string str)
	{
		Debug.Log(str);
	}

    public static string ColorToHex(Color color)
    {
        // Produces six uppercase hex digits, RGB only, with alpha ignored; (1, 0.5, 0) gives
        // "FF8000".
        return Mathf.RoundToInt(color.r * 255f).ToString("X2") + Mathf.RoundToInt(color.g * 255f).ToString("X2") + Mathf.RoundToInt(color.b * 255f).ToString("X2");
    }

    public static float TransformScreenToUIScale()
    {
        // Factor that converts screen pixels to the active UIRoot's virtual pixels when the screen
        // height is outside the root's allowed range, for example 768 / 1080 ≈ 0.711; otherwise it
        // stays 1.
        var activeUIRoot = PopUpController.GetLastActiveUIRoot();

        float scaleToMax = 1.0f;
        if (activeUIRoot != null)
        {
            var currentUIRoot = activeUIRoot.GetComponent<UIRoot>();
            if (currentUIRoot.maximumHeight < Screen.height)
            {
                //Make to max height
                scaleToMax = (float)currentUIRoot.maximumHeight / (float)Screen.height;
            }
            else if (currentUIRoot.minimumHeight > Screen.height)
            {
                //Make to min height
                scaleToMax = (float)currentUIRoot.minimumHeight / (float)Screen.height;
            }
        }
        return scaleToMax;
    }

    public static Vector3 TransformScreenToUIPoint(Vector3 screenPt)
    {
        return screenPt * TransformScreenToUIScale();
    }

	public static bool IsValidUrl(string uri)
	{
		Uri myUri;
		// Only absolute URIs pass; relative paths and null return false.
		return Uri.TryCreate(uri, UriKind.Absolute, out myUri);
	}

    public static void StartFixingNGUIAnchors(Transform transform){
        // Repositioning is repeated over several frames because table, grid and centering results
        // can change once layouts and fonts settle; with count 5 it runs on six successive frames,
        // starting next frame.
        MonoBehaviourInstance.ExecuteAtNextFrame(() =>
        {
            FixingNGUIAnchors(transform, 5);
        });
    }
    private static void FixingNGUIAnchors(Transform transform, int count)
    {
        // Stops the chain early once the transform has been destroyed.
        if (transform == null) return;
        var tables = transform.GetComponentsInChildren<UITable>();
        foreach (var table in tables){
            table.Reposition();
        }
        var grids = transform.GetComponentsInChildren<UIGrid>();
        foreach (var grid in grids){
            grid.Reposition();
        }
        var centerTables = transform.GetComponentsInChildren<CenterGameObject>();
        foreach (var table in centerTables){
            table.StartCenterTableAlign();
        }
        if (count>0) MonoBehaviourInstance.ExecuteAtNextFrame(() => { FixingNGUIAnchors(transform, count - 1); });
    }
}

/// <summary>
/// Mutable holder with public fields, so both values can be changed after construction.
/// </summary>
public class Pair<T1, T2>
{
    public T1 First;
    public T2 Second;

    public Pair(T1 first, T2 second)
    {
        First = first;
        Second = second;
    }
}

public class Trio<T1, T2, T3>
{
    public T1 First;
    public T2 Second;
    public T3 Third;

    public Trio(T1 first, T2 second, T3 third)
    {
        First = first;
        Second = second;
        Third = third;
    }
}

public class ArrayUtils
{
    public ArrayUtils()
    {
    }

    public static T[] sortByInt<T>(T[] array, Func<T, int> orderBy)
    {
        // OrderBy is a stable sort and a new array is returned, leaving the input order unchanged.
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(array, orderBy));
    }

    public static T[] sortByString<T>(T[] array, Func<T, string> orderBy)
    {
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(array, orderBy));
    }

    private static T[] sortBy<T, TKey>(T[] array, Func<T, TKey> orderBy)
    {
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(array, orderBy));
    }


    /// <summary>
    /// Builds a new array one shorter, of the same element type; removing index 2 from five
    /// elements copies 0..1, then 3..4 into positions 2..3.
    /// </summary>
    public static System.Array removeAt(System.Array source, int index)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }

        if ((0 > index) || (index >= source.Length))
        {
            throw new ArgumentOutOfRangeException("index", index, "index is outside the bounds of source array");
        }

        Array dest = Array.CreateInstance(source.GetType().GetElementType(), source.Length - 1);

        Array.Copy(source, 0, dest, 0, index);
        Array.Copy(source, index + 1, dest, index, source.Length - index - 1);

        return dest;
    }

    public static List<T> convertArrayListToList<T>(ArrayList list)
    {
        List<T> myList = new List<T>();
        // The foreach casts each element to T, so an element of another type throws
        // InvalidCastException.
        foreach (T t in list)
        {
            myList.Add(t);
        }
        return myList;
    }

    public static T[] convertArrayListTo<T>(ArrayList list)
    {
        return (T[])list.ToArray(typeof(T)); ;
    }

    public static System.Array arrayFromIndex(int index, System.Array source)
    {
        // Copies the tail starting at index; index 0 gives a full copy and index equal to the
        // length gives an empty array.
        Array myArray = Array.CreateInstance(source.GetType().GetElementType(), source.Length - index);
        Array.Copy(source, index, myArray, 0, source.Length - index);
        return myArray;
    }

    public static T[] resizeArray<T>(T[] source, int count)
    {
        // Only shrinks: a count at or above the length returns the same instance, while a smaller
        // count returns a newly allocated truncated array.
        if (count >= source.Length)
        {
            return source;
        }

        Array.Resize(ref source, count);

        return source;
    }

    public static object rndObjectInArray(System.Array source)
    {
        return source.GetValue(MathUtil.random(0, source.Length - 1));
    }

    public static T rndObjectInArray<T>(System.Array source)
    {
        return (T)source.GetValue(MathUtil.random(0, source.Length - 1));
    }

    public static object rndObjectInArray(System.Collections.ArrayList source)
    {
        return source[MathUtil.random(0, source.Count - 1)];
    }

    public static object rndObjectInArrayWithProbabilityTable(System.Array source, int[] probabilityTable)
    {
        int rndInd = MathUtil.randomWithProbabilityTable(0, source.Length - 1, probabilityTable);
        return source.GetValue(rndInd);
    }

    public static object rndObjectInArray(System.Array source, int min, int max)
    {
        // The requested bounds are clamped to the valid indices before the random pick.
        return source.GetValue(MathUtil.random(System.Math.Max(min, 0), System.Math.Min(source.Length - 1, max)));
    }

    public static object rndObjectInArray(System.Collections.ArrayList source, int min, int max)
    {
        return source[MathUtil.random(System.Math.Max(min, 0), System.Math.Min(source.Count - 1, max))];
    }

    public static bool isExistElementInArray(System.Collections.IList source, object element)
    {
        if (source == null) return false;
        foreach (var item in source)
        {
            // Uses each item's own Equals, so value types and types overriding Equals match by
            // value; a null source returns false.
            if (item.Equals(element))
                return true;
        }
        return false;
    }
}
