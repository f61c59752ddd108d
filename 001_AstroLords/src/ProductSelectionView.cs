/*
 * Each frame shows either the all-products label with the icon hidden, or the selected resource
 * name. On a left click over anything whose name lacks "Produc", it plays the first child tweener
 * backward.
 */
using System.Linq;
using UnityEngine;

public class ProductSelectionView  : MonoBehaviour {
    [SerializeField] private UILabel _currSelection;
    [SerializeField] private GameObject _currIcon;

    private UITweener tweener;

    void Start() {
        // Passing true includes inactive children, so a hidden tweener is still found.
        var tweeners = GetComponentsInChildren<UITweener>(true);
        if(tweeners.Length > 0)
            tweener = tweeners.First();
    }

    void Update() {
        if(AstroLords.UI.TradeController.Instance.model.IsAllProductFilterEnabled) {
            _currIcon.SetActive(false);
            _currSelection.text = AstroLordsLocalization.getValue("GAME_BUTTON_ALL");
        }else{
            _currIcon.SetActive(true);
            _currSelection.text = AstroLords.UI.TradeController.Instance.model.selectedResourceLocalizedName;
        }

        if(AstroInput.GetMouseButtonDown(0) && tweener != null && UICamera.hoveredObject != null 
            && !UICamera.hoveredObject.name.Contains("Produc")) {
                tweener.Play(false);
        }
    }
}
