/*
 * Confirmation popup for spending currency or a set of entities. Static Show overloads pick a
 * layout and store a callback that receives true on OK and false on cancel or Hide. On desktop, a
 * single price in one currency uses the simple price layout, optionally with an icon and time row.
 * Several entities, or any spending on mobile UI, use the item-grid path. Static events report
 * showing, OK and hiding, and LastResponseStatus keeps the most recent answer.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Quests;
using AstroLords.Buffs;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;

public class SpendingConfirmationPopup : MonoBehaviour
{
    //---------------------------------------------------------------------------
    // Private properties
    //---------------------------------------------------------------------------    

    private System.Action<bool> _response;

    //---------------------------------------------------------------------------
    // Prefab properties
    //---------------------------------------------------------------------------   
    [SerializeField] private UILabel _question;
    [SerializeField] private UILabel _price;
    [SerializeField] private UISprite _icon;
    [SerializeField] private UISprite _currencyPic;
    [SerializeField] private UISprite _buttonBack;
    [SerializeField] private RewardItemView _entityPrefab;
    [SerializeField] private UIGrid _entitiesGrid;
    [SerializeField] private GameObject _timeParent;
    [SerializeField] private UILabel _timeLabel;

    //---------------------------------------------------------------------------

    private List<RewardItemView> _shownItems = new List<RewardItemView>();

    /// <summary>
    /// The question is centered by default and moves 50 units right when an icon is shown beside
    /// it.
    /// </summary>
    private static Vector3 _questionPositionDefault = new Vector3(0, 26, 0);
    private static Vector3 _questionPositionWithIcon = new Vector3(50, 26, 0);

    public static event System.Action OnSpendingConfirmationPopupShowed;
    public static event System.Action OnSpendingConfirmationPopupHidden;
    public static event System.Action OnSpendingConfirmationPopupOkClicked;

    private static float _entityGrigOneRowYPos = -62f;
    private static float _entityGrigTwoRowsYPos = -80f;

    /// <summary>
    /// Both OK and cancel set this, so it holds the latest answer across popups.
    /// </summary>
    public static bool LastResponseStatus = false;

    public static SpendingConfirmationPopup Show(System.Action<bool> onResponse, string question, string spriteName, string atlasName, int price, CurrencyType currency) {
        // A time of -1 means no time row.
        return Show(onResponse, question, spriteName, atlasName, price, currency, -1);
    }

    public static SpendingConfirmationPopup Show(System.Action<bool> onResponse, string question, string spriteName, string atlasName, int price, CurrencyType currency, long time)
    {        
        // On mobile UI, the icon and time are not used; the currency goes through the entity grid
        // as a single entity.
        if (AppGlobalVariables.MobileUI) {
            EntityContainer entities = new EntityContainer(true);
            entities.Add(EntityContainer.CurrencyTypeToEntityType(currency), price);
            return Show(onResponse, question, entities, -1);
        }

        var popup = Show(onResponse, question, price, currency);
        // This replaces the 450 set by the price overload.
        popup._question.maxLineCount = 380;
        if (popup._icon != null)
        {
            popup._icon.gameObject.SetActive(true);
            popup._icon.atlas = AtlasManager.GetAtlasByName(atlasName);
            popup._icon.spriteName = spriteName;
            popup._icon.MakePixelPerfect();
            // The icon is fitted within 75 by 75.
            NGUIUtils.ClampSpriteScaleRelatively(popup._icon, 75, 75);
            popup._question.transform.localPosition = _questionPositionWithIcon;
        }
        popup.SetTime(time);
        return popup;
    }

    /// <summary>
    /// A time of -1 hides the time row; any other value is formatted as days, hours, minutes and
    /// seconds. The grid is repositioned after the row's visibility changes.
    /// </summary>
    private void SetTime(long time) {
        if (_timeParent != null) {
            if (time == -1) {
                _timeParent.SetActive(false);
            } else {
                _timeParent.SetActive(true);
                _timeLabel.text = time.ToDayHourMinutesSecondsString();
            }
        }
        if (_entitiesGrid != null) {
            _entitiesGrid.Reposition();
        }
    }

    public static SpendingConfirmationPopup Show(System.Action<bool> onResponse, string question, int price, CurrencyType currency)
    {
        // On mobile, the entity overload never routes back here, because its reroute requires
        // desktop, so the two overloads cannot loop.
        if (AppGlobalVariables.MobileUI) {
            EntityContainer entities = new EntityContainer(true);
            entities.Add(EntityContainer.CurrencyTypeToEntityType(currency), price);
            return Show(onResponse, question, entities, -1);
        }

        // Desktop price layout: the question is centered, the icon hidden, and the price and
        // currency sprite filled in.
        var popup = PopUpController.Instance.showPopUp("General/SpendingConfirmationPopup").GetComponent<SpendingConfirmationPopup>();
        popup._response = onResponse;
        popup._question.text = question;
        popup._question.pivot = UIWidget.Pivot.Center;
        popup._question.transform.localPosition = _questionPositionDefault;

        if (popup._icon != null)
        {
            popup._icon.gameObject.SetActive(false);
        }

        popup._question.maxLineCount = 450;
        popup._price.text = price.ToString();
        popup._currencyPic.spriteName = AtlasManager.GetCurrencyPicName(currency);
        popup._currencyPic.MakePixelPerfect();
        // The button background turns green for credits or tritium and magenta for deuterium;
        // other currencies keep the prefab color.
        if(currency == CurrencyType.CREDITS || currency == CurrencyType.TRITIUM)
            popup._buttonBack.color = Color.green;
        else if(currency == CurrencyType.DEUTERIUM)
            popup._buttonBack.color = Color.magenta;
        
        // Only this overload raises the showed event; entity-grid layouts open without it.
        if (OnSpendingConfirmationPopupShowed != null)
            OnSpendingConfirmationPopupShowed();

        return popup;
    }

    public static SpendingConfirmationPopup Show(System.Action<bool> onResponse, string question, EntityContainer entitiesToSpend)
    {
        return Show(onResponse, question, entitiesToSpend, -1);
    }

    public static SpendingConfirmationPopup Show(System.Action<bool> onResponse, string question, EntityContainer entitiesToSpend, long time)
    {
        // On desktop, a single entity that maps to a currency is rerouted to the price overload,
        // and no time row is set on that path.
        if (entitiesToSpend.Quantities.Count == 1 && EntityContainer.EntityTypeToCurrencyType(entitiesToSpend.ReturnQuantityTypeIfOneKey()) != CurrencyType.NONE && !AppGlobalVariables.MobileUI)
        {
            return Show(onResponse, question, entitiesToSpend.ReturnQuantityIfOneKey(), EntityContainer.EntityTypeToCurrencyType(entitiesToSpend.ReturnQuantityTypeIfOneKey()));
        }

        // Mobile reuses the price layout's prefab, while desktop uses a dedicated entity prefab.
        string popupName = AppGlobalVariables.MobileUI ? "General/SpendingConfirmationPopup" : "General/SpendingEntityContainerConfirmationPopup";

        var popup = PopUpController.Instance.showPopUp(popupName).GetComponent<SpendingConfirmationPopup>();
        popup._response = onResponse;
        popup._question.text = question;

        // Resizes _shownItems to one view per entity, then fills the views in the key order of the
        // quantities.
        AppUtils.AdjustViewsCount(popup._shownItems, popup._entitiesGrid.gameObject, popup._entityPrefab, entitiesToSpend.Quantities.Count);

        int counter = 0;
        foreach (EntityType entity in entitiesToSpend.Quantities.Keys) {
            popup._shownItems[counter].ShowEnumerableReward(entity, entitiesToSpend.GetQuantityInEntityType(entity));
            counter++;
        }

        popup._entitiesGrid.Reposition();

        popup.SetTime(time);

        return popup;
    }

    public void Hide()
    {
        // Hiding counts as a cancel, so the callback receives false.
        Cancel();
    }

    //---------------------------------------------------------------------------
    // Events
    //---------------------------------------------------------------------------
    public void OnOkPressed() {
        // OK closes the popup before calling back, whereas Cancel calls back first and closes
        // afterwards.
        PopUpController.Instance.closePopup();
        
        if (_response != null) {
            _response(true);
        }

        LastResponseStatus = true;

        if (OnSpendingConfirmationPopupOkClicked != null) {
            OnSpendingConfirmationPopupOkClicked();
        }
    }
    
    public void OnCancelPressed() {
        Cancel();
    }

    private void Cancel()
    {
        if (_response != null) {
            _response(false);
        }

        LastResponseStatus = false;

        PopUpController.Instance.closePopup();

        if (OnSpendingConfirmationPopupHidden != null) {
            OnSpendingConfirmationPopupHidden();
        }
    }

    /// <summary>
    /// Keeps the template child hidden so it never shows up as an item.
    /// </summary>
    private void OnEnable() {        
        if (_entityPrefab != null) {
            _entityPrefab.gameObject.SetActive(false);
        }        
    }
}
