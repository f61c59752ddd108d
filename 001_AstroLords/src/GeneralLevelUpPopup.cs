/*
 * Level-up popup for a lord. Show opens the Battle/LevelUpPopup prefab through the popup
 * controller with the LordInfo as its data. DataHasChanged fills the icons, level, experience and
 * name from that data and plays the level-up sound. The OK handler it subscribes is removed again
 * in ButtonOkClick before the popup closes.
 */
using UnityEngine;

using AstroLords.Domain;
using AstroLords.Database;
using AstroLords.UI;

public class GeneralLevelUpPopup : BaseDataTypeObserverBehaviour<LordInfo>
{
    [SerializeField] private UIEventListener _buttonOk = null;
    [SerializeField] private UISprite _generalIcon = null;
    [SerializeField] private UISprite _shipIcon = null;
    [SerializeField] private UILabel _levelNum = null;
    [SerializeField] private UILabel _expNum = null;
    [SerializeField] private UILabel _nameNum = null;

    public static void Show( LordInfo cap )
	{

        PopUpController.Instance.showPopUpWithData( "Battle/LevelUpPopup", new object[] { cap } );      
    }

    protected override void DataHasChanged(string key, LordInfo data)
	{
		// Null data leaves the popup unfilled and the OK button unsubscribed.
		if (data == null)
			return;

        transform.localScale = Vector3.one;
		_buttonOk.onClick += ButtonOkClick;
	
		SetGeneralIcon( data.type);
		AtlasManager.SetBigImageForShip(data.ship.shipType, _shipIcon);
		_levelNum.text = data.level.ToString();
		// The experience label is optional, while the other labels are used without a null check.
		if (_expNum != null) {
			_expNum.text = data.exp.ToString();
		}

        _nameNum.text = data.name;
		// Sound
		SoundController.Instance.GeneralLevelUpSound();
    }
    private void SetGeneralIcon(EntityType typeLord)
    {
        if (_generalIcon == null)
        {
            return;
        }
        // Lord types with no case leave the sprite as it was.
        switch (typeLord)
        {
            case EntityType.Cyborg:
                _generalIcon.spriteName = "General_LVLUP2";
                break;
            case EntityType.Defender:
                _generalIcon.spriteName = "General_LVLUP4";
                break;
            case EntityType.Navigator:
                _generalIcon.spriteName = "General_LVLUP1";
                break;
            case EntityType.Operative:
                _generalIcon.spriteName = "General_LVLUP3";
                break;
            case EntityType.Spier:
                _generalIcon.spriteName = "General_LVLUP5";
                break;
            case EntityType.Warrior:
                _generalIcon.spriteName = "General_LVLUP6";
                break;
            case EntityType.Scientist:
                _generalIcon.spriteName = "General_LVLUP7";
                break;
        }
    }
    public void ButtonOkClick(GameObject go)
	{
		// Removing the handler pairs with the subscription made in DataHasChanged.
		_buttonOk.onClick -= ButtonOkClick;
		AppFacade.PopUpController.closePopup();
	}
}
