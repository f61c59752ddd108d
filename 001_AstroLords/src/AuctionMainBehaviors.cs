/*
 * Shows the auction lot list as data arrives through the base observer. It rebuilds one AuctionLot
 * child under RootPanel per LotInfo in the order set by the LotInfoComparer. SortBy changes the
 * comparer and rebuilds from the last received list. A once-a-second timer, subscribed while
 * enabled, updates each lot's remaining time. Clicking a lot opens it and closes the lot opened
 * before, so at most one stays open.
 */
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using AstroLords.Domain.Auction;
using AstroLords.UI.Auction;
using UnityEngine;

public class AuctionMainBehaviors : BaseDataTypeObserverBehaviour<System.Collections.Generic.List<LotInfo>>
{
	public GameObject RootPanel;

	public AuctionLot lotInfoprefab;

	public List<AuctionLot> allLots;

	private AuctionLot _currentOpenSlot;

	private UIDraggablePanel _draggPanel;

	private LotInfo _myLot;

	private LotInfoComparer _comparer = new LotInfoComparer();

	private List<LotInfo> temp;
	/// <summary>
	/// The last data list received; SortBy rebuilds from it, and CreateElements sorts it in place.
	/// </summary>
	private List<LotInfo> _lotInfo;


	public override void Init ()
	{
		base.Init();

		_draggPanel = this.gameObject.GetComponent<UIDraggablePanel> ();
		   
		_currentOpenSlot = null;
		if (allLots == null) {
			allLots = new List<AuctionLot> ();
		}

		_lotInfo = new List<LotInfo> ();


	}

	public override void OnEnable ()
	{
		base.OnEnable();
		// OnDisable removes this handler again, so the shared timer stops calling into a disabled
		// list.
		SingleTimer.Instance.OnceASecond += OnUpdate;
	}


	public override void OnDisable ()
	{
		SingleTimer.Instance.OnceASecond -= OnUpdate;
		base.OnDisable();
	}

	protected override void DataHasChanged(string key, List<LotInfo> data)
	{
		// A null update keeps the current list and views unchanged.
		if (data == null)
			return;
		_lotInfo = data;
		CreateElements (data);
	}

	void OnUpdate()
	{
		TimeChanged ();
	}

	private void TimeChanged()
	{
		for (var i = 0; i < allLots.Count; i++)
			allLots [i].ChangeTime ();
	}

	public void SortBy(AuctionSortType sort)
	{
		// Choosing the active sort again flips the direction; a new sort type always starts in
		// normal order.
		if (_comparer.sortType == sort)
			_comparer.revert = !_comparer.revert;
		else {
			_comparer.sortType = sort;
			_comparer.revert = false;
		}
		CreateElements (_lotInfo);
	}

	private void CreateElements(List<LotInfo> data)
	{
		lotInfoprefab.gameObject.SetActive (false);
		// Reset before scanning, so the flag reflects only lots in the current list; _myLot ends
		// as the last lot with the player's own bid.
		AuctionConstants.DoWeHaveOurBet = false;
		
		for (int i = 0; i < allLots.Count; i++)
			NGUITools.Destroy(	allLots[i].gameObject);
		allLots.Clear ();
		data.Sort (_comparer);

		for (int i = 0; i < data.Count; i++) {
			if (data [i].lastBid == null)
				continue;
			if (data [i].lastBid.isMyOne) {
				_myLot = data [i];
				AuctionConstants.DoWeHaveOurBet = true;
			}
		}

		for (int i = 0; i < data.Count; i++) {
			AuctionLot _lot = NGUITools.AddChild (RootPanel, lotInfoprefab.gameObject).GetComponent<AuctionLot> ();
			_lot.gameObject.SetActive (true);
			_lot.SetDraggablePanel (this.GetComponent<UIDraggablePanel> ());
			_lot.Build (data [i]);
			_lot.gameObject.name = "lot" + i.ToString ();

			// Each lot gets three messages: a click goes to OnSlotClick on this object, while
			// hover and hover-out go to RootPanel.
			var btnMsg = _lot.gameObject.AddComponent<UIButtonMessage> ();
			btnMsg.target = this.gameObject;
			btnMsg.functionName = "OnSlotClick";
			btnMsg.trigger = UIButtonMessage.Trigger.OnClick;
		   
			UIButtonMessage msg = _lot.gameObject.AddComponent<UIButtonMessage> ();
			msg.target = RootPanel;
			msg.functionName = "OnHover";
			msg.trigger = UIButtonMessage.Trigger.OnMouseOver;

			UIButtonMessage msgOut = _lot.gameObject.AddComponent<UIButtonMessage> ();
			msgOut.target = RootPanel;
			msgOut.functionName = "OnOut";
			msgOut.trigger = UIButtonMessage.Trigger.OnMouseOut;

			allLots.Add (_lot);
		}
		RootPanel.GetComponent<UITable> ().Reposition ();
		if (_draggPanel != null)
			_draggPanel.ResetPosition ();
	}

	public void OnSlotClick(GameObject obj)
	{
		var target = obj.GetComponent<AuctionLot> ();
		// Clicking the open lot again sends it true once more; clicking another lot opens it and
		// closes the previous one.
		if (_currentOpenSlot == target) {
			_currentOpenSlot.OnSlotClick (true);
		} else {
			target.OnSlotClick (true);
			if (_currentOpenSlot != null)
				_currentOpenSlot.OnSlotClick (false);
			_currentOpenSlot = target;
		}
	}
}
