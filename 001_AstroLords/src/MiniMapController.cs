/*
 * Static front end for the minimap that keeps tracked items by id and forwards each add, move and
 * removal to MiniMapView. Awake sets the instance and empties the list, and Init sizes the view to
 * the battle scene. The view holds the same item objects, so the in-place changes UpdateItem makes
 * are what it redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

public class MiniMapController : MonoBehaviour {
	private static MiniMapController _instance;
	private static List<ItemOnMiniMap> items;

	public enum ItemOnMiniMapEnum {
		Ship,
		Boss
	};

	public class ItemOnMiniMap {
		public readonly int Id;
		public readonly ItemOnMiniMapEnum Type;
		public readonly bool PlayersShip;
		public readonly AppGlobalConstants.UserTeam Team;
		public Vector2 Pos;
		public Vector2 Forward;

		public ItemOnMiniMap(int id, ItemOnMiniMapEnum type, bool playersShip, 
				AppGlobalConstants.UserTeam team, Vector2 pos, Vector2 forward) {
			Id = id;
			Type = type;
			PlayersShip = playersShip;
			Team = team;
			Pos = pos;
			Forward = forward;
		}
	}

	void Awake() {
		_instance = this;
		items = new List<ItemOnMiniMap>();
	}
	
	public static void Init() {
		MiniMapView.Init(BattleConfig.Instance.SceneWidth, BattleConfig.Instance.SceneHeight);
	}

	public static void AddItem(int id, ShipType shipType, bool playersShip, 
			AppGlobalConstants.UserTeam team, Vector2 pos, Vector2 forward) {
		// Ships that IsBossOnMinimap accepts use the boss icon.
		ItemOnMiniMapEnum type = ShipModel.IsBossOnMinimap(shipType) ?
		                             ItemOnMiniMapEnum.Boss :
		                             ItemOnMiniMapEnum.Ship;
		ItemOnMiniMap item = new ItemOnMiniMap(id, type, playersShip, team, pos, forward);

		// An id already present is ignored, which keeps ids unique.
		if (GetItemById(item.Id) != null)
			return;
		
		MiniMapView.AddItem(item);

		items.Add(item);
	}

	public static void RemoveAll() {
		// Removes the first item until the list is empty; RemoveItem updates both the view and the
		// list, so the loop ends.
		while (items.Count > 0) {
			ItemOnMiniMap item = items[0];
			RemoveItem(item.Id);
		}
		
		// Then clears whatever views remain in MiniMapView.
		MiniMapView.RemoveAll();
	}

	public static void RemoveItem(int id) {
		ItemOnMiniMap item = GetItemById(id);
		
		if (item != null) {
			MiniMapView.RemoveItem(item);
			items.Remove(item);
		}
	}

	public static void UpdateItem(int id, Vector2 pos, Vector2 forward) {
		ItemOnMiniMap item = GetItemById(id);
		if (item == null)
			return;

		item.Pos = pos;
		item.Forward = forward;

		MiniMapView.UpdateItem(item);
	}

	/// <summary>
	/// Linear search that returns the first match, or null.
	/// </summary>
	private static ItemOnMiniMap GetItemById(int id) {
		ItemOnMiniMap item = null;

		foreach (ItemOnMiniMap i in items) {
			if (i.Id == id) {
				item = i;
				break;
			}
		}

		return item;
	}
}
