/*
 * Opens the general info popup from three inspector fields: localization keys for the title and
 * the description, looked up on each click, and an icon sprite name passed as it is.
 */
using UnityEngine;

namespace AstroLords.UI
{
    public class ShowGeneralInfoPopupButton : MonoBehaviour
    {
        [SerializeField] private string _titleKey;
        [SerializeField] private string _titleDescriptionKey;
        [SerializeField] private string _icoName;

        public void OnClick()
        {
            GeneralInfoPopup.Show(AstroLordsLocalization.getValue(_titleKey), AstroLordsLocalization.getValue(_titleDescriptionKey), _icoName);
        }
    }
}
