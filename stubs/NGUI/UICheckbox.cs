// Stands in for the UI kit's checkbox: a plain stand-in that keeps its state, flips it on a click (the
// "OnClick" message), unchecks the others of its radio group, and sends the event receiver its
// function name with the new state when it changes.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	/// <summary>
	/// When set, the checkboxes under it make a group of which one at most is checked.
	/// </summary>
	public Transform radioButtonRoot;
	public bool startsChecked = true;

	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set
		{
			// A checked member of a started group is unchecked only by checking another one.
			if (radioButtonRoot == null || value || !mStarted) Set(value);
		}
	}

	/// <summary>
	/// The starting state is applied, and told, at the start.
	/// </summary>
	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
			return;
		}
		if (mChecked == state) return;

		if (radioButtonRoot != null && state)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		}

		mChecked = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}
