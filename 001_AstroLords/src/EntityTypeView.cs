/*
 * Shows an entity type's localized countable title and its icon, and adds a weapon bubble icon
 * only for shell-category types. On click it opens the info popup for the stored type. Each label
 * and sprite is optional.
 */
using UnityEngine;

public class EntityTypeView : MonoBehaviour 
{
    [SerializeField] UILabel _productTitle;
    [SerializeField] UISprite _productIco;
    [SerializeField] UISprite _productWeaponBubbleIco;

    /// <summary>
    /// Set by Init and read by OnClick, so Init must run before the view is clicked.
    /// </summary>
    private EntityType _entityType;
   
    public void Init(EntityType type)
    {
        _entityType = type;

        if (_productTitle != null)
        {
            _productTitle.text = AstroLordsLocalization.GetCountableTitle(type);
        }

        if (_productIco != null)
        {
            _productIco.spriteName = AtlasManager.GetEntityPicName(type);
        }

        if (_productWeaponBubbleIco != null)
        {
            if (Entity.EntityTypeToCategory(type) == EntityCategory.Shell)
            {
                _productWeaponBubbleIco.spriteName = AtlasManager.GetWeaponBubblePicName(type);
                _productWeaponBubbleIco.gameObject.SetActive(true);
            }
            else
            {
                _productWeaponBubbleIco.gameObject.SetActive(false);
            }           
        }
    }
    
    public void OnClick()
    {
        InfoPopups.Show(_entityType);
    }
}
