/*
 * One entry in a text option list; clicking it closes the popup and then passes the entry's index
 * to the callback given to Init.
 */
using UnityEngine;
using System;

public class TextOptionItem : MonoBehaviour {
    
    [SerializeField] private UILabel _text;
    
    private int _ind;
    private Action<int> _onPressed;
    
    public void Init(string text, int ind, Action<int> onPressed) {
        _text.text = text;
        _ind = ind;
        _onPressed = onPressed;
    }

    public void OnClick() {
        PopUpController.Instance.closePopup();
        _onPressed(_ind);
    }
    
}
