using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of tabs: each tab has a button, a mark shown while it is selected and a content shown
/// while it is selected. Tabs without a button (details pages) are selected from code only.
/// </summary>
public class TabButtonsView : MonoBehaviour
{
	[Serializable]
	public class Tab
	{
		public UIEventListener Button;
		public GameObject SelectedMark;
		public GameObject Content;
	}

	[SerializeField]
	private List<Tab> _tabs = new List<Tab>();

	private int _selectedInd;
	private bool _inited;

	/// <summary>
	/// Told the index of a newly selected tab, by a click or by SetSelected.
	/// </summary>
	public event Action<int> OnTabChanged;

	public int SelectedInd
	{
		get { return _selectedInd; }
	}
	//------------------------------------------------------------------
	private void Awake()
	{
		Init();
	}
	//------------------------------------------------------------------
	private void Init()
	{
		if (_inited)
		{
			return;
		}
		_inited = true;

		foreach (Tab tab in _tabs)
		{
			if (tab.Button != null)
			{
				tab.Button.onClick += OnTabButtonClick;
			}
		}
		UpdateTabs();
	}
	//------------------------------------------------------------------
	private void OnTabButtonClick(GameObject button)
	{
		for (int i = 0; i < _tabs.Count; i++)
		{
			if (_tabs[i].Button != null && _tabs[i].Button.gameObject == button)
			{
				SetSelected(i);
				return;
			}
		}
	}
	//------------------------------------------------------------------
	public void SetSelected(int ind)
	{
		Init();

		bool changed = ind != _selectedInd;
		_selectedInd = ind;
		UpdateTabs();

		if (changed && OnTabChanged != null)
		{
			OnTabChanged(_selectedInd);
		}
	}
	//------------------------------------------------------------------
	private void UpdateTabs()
	{
		for (int i = 0; i < _tabs.Count; i++)
		{
			if (_tabs[i].SelectedMark != null)
			{
				_tabs[i].SelectedMark.SetActive(i == _selectedInd);
			}
			if (_tabs[i].Content != null)
			{
				_tabs[i].Content.SetActive(i == _selectedInd);
			}
		}
	}
}
