/*
 * Popup listing text options: Show opens the prefab and Init builds one TextOptionItem per string,
 * each reporting its position in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TextOptionSelectionPopup : MonoBehaviour {

    [SerializeField] private GameObject _viewsParent;
    [SerializeField] private TextOptionItem _itemPrefab;
    
    private Action<int> _onResponse;
    
    public static void Show(List<string> options, Action<int> onResponse) {
        var popup = PopUpController.Instance.showPopUp("General/TextOptionSelectionPopup").GetComponent<TextOptionSelectionPopup>();        
        popup.Init(options, onResponse);
    }
    
    List<TextOptionItem> _views = new List<TextOptionItem>();
    
    public void Init(List<string> options, Action<int> onResponse) {
        _onResponse = onResponse;
        
        _itemPrefab.gameObject.SetActive(false);        
        // The template is hidden, then AdjustViewsCount brings _views to options.Count.
        AppUtils.AdjustViewsCount(_views, _viewsParent, _itemPrefab, options.Count);
        
        for (int i = 0; i < options.Count; i++) {
            // Items call onResponse directly, so a pick reports 0 to Count-1, while closing
            // reports -1.
            _views[i].Init(options[i], i, onResponse);
        }        
    }

    public void OnClosePressed() {
        PopUpController.Instance.closePopup();
        _onResponse(-1);
    }
}
