/*
 * A selectable captain entry that shows an active or inactive look and, when clicked, passes its
 * list index to the callback.
 */
using System;
using UnityEngine;

public class CaptainSelectionView : MonoBehaviour
{
	private Action<int> _onCapActivatePressed;
	private int _ind;
	[SerializeField]
	private GameObject _activeParent;
	[SerializeField]
	private GameObject _notActiveParent;

	public void UpdateView(bool active, int ind, Action<int> onCapActivatePressed)
	{
		_ind = ind;
		_onCapActivatePressed = onCapActivatePressed;
		_activeParent.SetActive(active);
		_notActiveParent.SetActive(!active);
	}

	/// <summary>
	/// Needs UpdateView to have set the callback first.
	/// </summary>
	public void OnClick()
	{
		_onCapActivatePressed(_ind);
	}
}
