/*
 * Opens the BuffableInfoPopup popup and gives both of its buff panels the same single filter
 * predicate, swapping it in while the view is inactive.
 */
using UnityEngine;

public class BuffableInfoPopupView : MonoBehaviour 
{
	[SerializeField] private FilteredBuffsPanel _buildings;
	[SerializeField] private FilteredBuffsPanel _others;
	
	public static void Show(string predicate)
	{
		var view = PopUpController.Instance.showPopUp("BuffableInfoPopup");
		
		// we need to set filter predicates before OnEnable call 
		view.SetActive(false);
		
		var typedView = view.GetComponent<BuffableInfoPopupView>();
		
		// Clearing first leaves exactly one predicate per panel and drops any left from an earlier
		// Show.
		typedView._buildings._filterPredicates.Clear();
		typedView._buildings._filterPredicates.Add(predicate);
		
		typedView._others._filterPredicates.Clear();
		typedView._others._filterPredicates.Add(predicate);
		
		view.SetActive(true);
	}
	
	private void Close()
	{
		PopUpController.Instance.closePopup();
	}
}
