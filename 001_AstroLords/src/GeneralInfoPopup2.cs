/*
 * Opens the general info popup in one of two layouts. One shows a building picture with a
 * localized title and description; the other shows the main advisor with text supplied by the
 * caller. Both public Show overloads lead into the private one, which picks the layout by whether
 * the type is EntityType.None.
 */
using AstroLords.Shop;
using UnityEngine;


class GeneralInfoPopup2 : PopupNoParameters
{
    [SerializeField] UISprite _icon;
    [SerializeField] UISprite _glow;
    [SerializeField] UILabel _caption;
    [SerializeField] UILabel _description;

    [SerializeField] GameObject _buildingParent;
    [SerializeField] GameObject _mainAdvParent;

    public static void Show(EntityType buildingType, int level)
    {
        // Both localization keys are built from the entity type's name, so a building type needs
        // matching title and description entries.
        Show(buildingType, level, AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", Entity.EntityTypeToName(buildingType)),
            AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_DESCRIPTION", Entity.EntityTypeToName(buildingType)));
    }

    public static void Show(string title, string description)
    {
        Show(EntityType.None, -1, title, description);
    }

    static void Show(EntityType buildingType, int level, string title, string description)
    {
        GeneralInfoPopup2 popup = PopUpController.Instance.showPopUp("General/GeneralInfoPopup2").GetComponent<GeneralInfoPopup2>();

        // EntityType.None, which the text-only overload passes with level -1, selects the advisor
        // layout. Any other type shows its picture for the given level, with the glow hidden.
        if (buildingType == EntityType.None)
        {
            popup._buildingParent.SetActive(false);
            popup._mainAdvParent.SetActive(true);
        }
        else
        {
            popup._buildingParent.SetActive(true);
            popup._mainAdvParent.SetActive(false);
            AtlasManager.SetBuildingPicture(buildingType, level, popup._icon);
            popup._glow.gameObject.SetActive(false);
            popup._icon.MakePixelPerfect();
        }
        popup._caption.text = title;
        popup._description.text = description;

        //popup gets bugged on not new positions so reset it upon show
        popup.GetComponentInChildren<UIDraggablePanel>().ResetPosition();
    }

    public void ClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
