/*
 * Draws minimap icons for MiniMapController items through a single static instance. Awake records
 * the border sprite's scale as the largest allowed size. Init picks one world-to-minimap scale for
 * the scene, resizes the border to match and offsets the origin. Each item gets an ItemView that
 * clones a hidden boss or ship prefab, colors it, and places and rotates it from the item's
 * position and heading.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniMapView : MonoBehaviour {
	private static MiniMapView _instance;
	private List<ItemView> _itemViews;

	#region Private variables
	
	private static readonly Color PlayerIconColor = Color.green;

	#endregion

	#region Inspector variables

	[SerializeField]
	GameObject _viewBossPrefab;
	[SerializeField]
	GameObject _viewShipPrefab;
	[SerializeField]
	Transform _itemsRoot;
	[SerializeField]
	UISprite _borders;

	#endregion

	#region Variables

	Vector2 minimapCenter = new Vector2(0, 0);

	Vector2 _maxMinimapSize;
	float miniMapScale;

	#endregion

	#region Private methods

	private class ItemView {
		public MiniMapController.ItemOnMiniMap Item;
		public GameObject View;

		public ItemView(MiniMapController.ItemOnMiniMap item) {
			Item = item;

			GameObject prefab;
			switch (item.Type) {
			default:
			// Any type other than Ship uses the boss prefab.
			case MiniMapController.ItemOnMiniMapEnum.Boss:
				prefab = _instance._viewBossPrefab;
				break;
			case MiniMapController.ItemOnMiniMapEnum.Ship:
				prefab = _instance._viewShipPrefab;
				break;
			}
			View = ClassUtils.Instantiate(prefab, false) as GameObject;
			View.transform.parent = _instance._itemsRoot;
			// Scale is copied from the prefab after the clone is parented under the items root.
			View.transform.localScale = prefab.transform.localScale;

			// The player's own ship is green regardless of team.
			Color color = item.PlayersShip?PlayerIconColor:Assets.Scripts.AstroLords.Config.AppGlobalConstants.GetTeamColor(item.Team);
			View.GetComponent<UISprite>().color = color;

			View.SetActive(true);

			UpdateView();
		}

		public void Destroy() {
			UnityEngine.Object.Destroy(View);
		}

		public void UpdateView() {
			View.transform.localPosition = _instance.WorldToMiniMap(Item.Pos);
			// The icon faces along +z, and its up axis is Forward turned 90 degrees
			// counterclockwise; for example, Forward (1,0) gives up (0,1,0).
			View.transform.LookAt(View.transform.position + Vector3.forward, 
				Vector3.Cross(Item.Forward, -Vector3.forward));
		}
	};

	void InitTransforms(int width, int height) {
		float scaleX = _maxMinimapSize.x/width;
		float scaleY = _maxMinimapSize.y/height;
		// Taking the smaller ratio keeps the aspect. For example, a max of 200x100 and a scene of
		// 4000x1000 give 0.05 and a 200x50 map.
		miniMapScale = Mathf.Min(scaleX, scaleY);

		// Shifts the origin left by the full map width. In that example x = 0 maps to -200 and x =
		// 4000 maps to 0, so world (2000,500) lands at (-100,25).
		minimapCenter = new Vector2(-miniMapScale * width, 0);
	}

	Vector2 WorldToMiniMap(Vector2 worldCoo) {
		return minimapCenter + worldCoo * miniMapScale;
	}

	#endregion

	#region MonoBehaviour methods

	void Awake() {
		// Extra instances destroy themselves, and the first one stays.
		if (_instance != null) {
			Destroy(gameObject);
			return;
		}

		_instance = this;
		_itemViews = new List<ItemView>();
		// Prefabs stay hidden as templates; each clone is activated.
		_viewBossPrefab.SetActive(false);
		_viewShipPrefab.SetActive(false);
		// Captured once, so later Init calls still fit the original border size even though Init
		// rescales the border.
		_maxMinimapSize = new Vector2(_borders.transform.localScale.x, _borders.transform.localScale.y);
	}

	#endregion

	#region Public methods

	public static void Init(int width, int height) {
		_instance.InitTransforms(width, height);
		_instance._borders.transform.localScale = 
			new Vector3(_instance.miniMapScale * width, _instance.miniMapScale * height, 1);
	}

	public static void AddItem(MiniMapController.ItemOnMiniMap item) {
		ItemView view = new ItemView(item);
		_instance._itemViews.Add(view);
	}

	public static void RemoveItem(MiniMapController.ItemOnMiniMap item) {
		ItemView view = GetViewByItem(item);
		RemoveItem(view);
	}

	private static void RemoveItem(ItemView view) {
		if (view != null) {
			_instance._itemViews.Remove(view);
			view.Destroy();
		}
	}

	public static void RemoveAll() {
		// Destroys each view, then empties the list in one step, so nothing is removed during
		// iteration.
		foreach (ItemView view in _instance._itemViews) {
			view.Destroy();
		}

		_instance._itemViews.Clear();
	}

	public static void UpdateItem(MiniMapController.ItemOnMiniMap item) {
		ItemView view = GetViewByItem(item);
		view.UpdateView();
	}

	private static ItemView GetViewByItem(MiniMapController.ItemOnMiniMap item) {
		ItemView view = null;

		foreach (ItemView v in _instance._itemViews) {
			// Matches by reference to the same item object the controller holds.
			if (v.Item == item) {
				view = v;
				break;
			}
		}

		if (view == null)
			return null;

		return view;
	}

	#endregion
}
