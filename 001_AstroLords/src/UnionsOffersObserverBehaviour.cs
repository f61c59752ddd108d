/*
 * Fills a UITable with one view per pending union offer, skipping users who already have a union,
 * and shows a tip when there are neither offers nor unions. The list is rebuilt on enable and on
 * each DiplomacyService.OnDiplomacyChange while the component is enabled.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using UnityEngine;


[RequireComponent(typeof(UITable))]
public class UnionsOffersObserverBehaviour : MonoBehaviour
{
	[SerializeField] private GameObject _unionOfferPrefab;
	[SerializeField] private UITable _table;
	[SerializeField] private GameObject _noUnionsTip;
	/// <summary>
	/// Static, so it is shared by all instances; Init destroys the views it holds before
	/// rebuilding.
	/// </summary>
	private static List<GameObject> _unionOfferItems = new List<GameObject>();

	private void Start ()
	{
	}

	private void OnEnable()
	{
		Init ();
		DiplomacyService.OnDiplomacyChange += OnOffersUpdated;
	}
	
	private void OnDisable()
	{
		DiplomacyService.OnDiplomacyChange -= OnOffersUpdated;
	}

	// Update is called once per frame
	private void Update () {
	
	}

	private void OnDestroy()
	{
		DiplomacyService.OnDiplomacyChange -= OnOffersUpdated;
		_unionOfferItems.Clear();
	}

	private void Init()
	{
		foreach (var gameObject in _unionOfferItems)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
		_unionOfferItems.Clear();

		foreach (UnionOfferInfo requestInfo in DiplomacyService.instance.unionOffers) {
			if (DiplomacyService.instance.HasUnionWithUser(requestInfo.Username)) {
				continue;
			}
			GameObject child = NGUITools.AddChild (_table.gameObject, _unionOfferPrefab, false);
			child.GetComponent<UnionOfferView>().Init(requestInfo);
			_unionOfferItems.Add(child);
		}
		GetComponent<UITable>().Reposition();
		// The tip checks the full offer count, so skipped offers still keep it hidden.
		GameObjectUtils.setActive(_noUnionsTip, DiplomacyService.instance.unionOffers.Count == 0 && DiplomacyService.instance.unions.Count == 0);
	}

	private void OnOffersUpdated(DiplomacyService.DiplomacyChangedReason reason)
	{
		Init();
	}
}
