/*
 * Fills in and shows a blocked-version notice whose optional button opens a link.
 */
using UnityEngine;


public class BlockedVersionPopup : MonoBehaviour
{
    [SerializeField]
    UILabel _title;

    [SerializeField]
    UILabel _message;

    [SerializeField]
    UILabel _buttonCaption;

    [SerializeField]
    GameObject _buttonParent;

	string _buttonUrl;
	
	
	public void Show(string message, string title, string buttonCaption, string buttonUrl)
	{
        _title.text = title;
        _message.text = message;
        _buttonCaption.text = buttonCaption;
		_buttonUrl = buttonUrl;
		// The button appears only when the caption is not empty; OnClick does nothing without a
		// URL.
		_buttonParent.SetActive(!string.IsNullOrEmpty(buttonCaption));
        gameObject.SetActive(true);
	}

	public void OnClick()
	{
		if(!string.IsNullOrEmpty(_buttonUrl))
		{
			URLTools.OpenURL(_buttonUrl, "");
		}
	}
}
