/*
 * Shows one asteroid type offered as a premium upgrade and handles buying it. ShowAsteroid fills
 * the title, buff and hex-count text, a 3D render or a sprite icon, and the price and currency for
 * the shown base's type. NONE clears everything and hides the content. The buy button checks the
 * player's stock of the price's entity type. It then shows an alert or opens a confirmation, whose
 * yes answer closes the popups and asks BaseClient to change the shown base's asteroid.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Domain;
using AstroLords.Player;
using UnityEngine;

public class PremiumAsteroidView : MonoBehaviour {

	[SerializeField] private GameObject _content;
	[SerializeField] private UISprite _icon;
	[SerializeField] private RenderedObjectTexture _icon3D;
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _price;
	[SerializeField] private UILabel _buffs;
	
	[SerializeField] private UISprite _currencyIcon;
	[SerializeField] private UISprite _buyButtonBack;
	
	private BasesConfig.BaseType _asteroid;
	private bool _isShown;

	/// <summary>
	/// 3D rendering needs enough memory and, when DLC is on, the cached "base" scene.
	/// </summary>
	public static bool CanShow3DAsteroids
	{
		get
		{
            bool isNotLowMemory = !QualityResourcesController.LowOnMemory;
            bool isTyranAssetDownloaded = !AppGlobalVariables.UseDLC || LoadingSceneController.IsSceneCached("base");
            return isTyranAssetDownloaded && isNotLowMemory;			
		}
	}

	public void ShowAsteroid(BasesConfig.BaseType asteroid)
	{
		// Redrawing the same asteroid is skipped while it is shown. OnDisable clears _isShown, so
		// the next enable redraws it.
		if(_isShown && asteroid == _asteroid)
			return;

		_asteroid = asteroid;

		// NONE clears every text and icon and hides the content. _asteroid is still stored, so
		// OnEnable and the buy button both return early.
		if(asteroid == BasesConfig.BaseType.NONE)
		{
			_buffs.text = string.Empty;
			_title.text = string.Empty;
			_icon.spriteName = string.Empty;
			_icon3D.Hide();
			_price.text = string.Empty;
			_content.SetActive(false);
		}
		else
		{
			_content.SetActive(true);

			string buffText = string.Empty;
			var buffs = BasesConfig.Instance.GetBaseConfig(asteroid).Buffs;

			if(buffs != null)
				foreach(var buff in buffs)
					buffText += buff.GetLocalizedBuffView();

			// NGUI color tags show the localized label in white, closed by [-], then the value in
			// [00B4FF], one entry per line.
			buffText += "[FFFFFF]" + AstroLordsLocalization.getValue("RESOURCE_HEXES_COUNT_TITLE") + "[-] [00B4FF]" + BasesConfig.Instance.GetBaseConfig(asteroid).GetResourcePositions().Count + "\n";
			// The hex count is derived from the config's mapMaxLines used as a radius.
			buffText += "[FFFFFF]" + AstroLordsLocalization.getValue("HEXES_COUNT_TITLE") + "[-] [00B4FF]" + HexBuilder.GetHexesCountByRadius(BasesConfig.Instance.GetBaseConfig(asteroid).mapMaxLines) + "\n";
			
			_buffs.text = buffText;
			
			_title.text = AstroLordsLocalization.getFormat("Asteroids_{0}_title", asteroid.ToString());
				
			if(CanShow3DAsteroids)
			{
				// The two-prefab Show needs a RenderTwoObjectsCamera as the texture's camera
				// prefab; otherwise it only logs an error.
				_icon3D.gameObject.SetActive(true);
				_icon3D.Show(CommonResourceContainer.GetAsteroidPrefab(asteroid, false).transform, BaseResourceContainer.GetBuildingModelPrefab(EntityType.MainBuilding, 0, 0, false, asteroid).transform);
				_icon.gameObject.SetActive(false);
			}
			else
			{
				_icon.gameObject.SetActive(true);
				_icon.spriteName = AtlasManager.GetBaseIconPicName(asteroid);
				_icon3D.gameObject.SetActive(false);
			}

			// Prices are indexed first by the type of the base currently shown, then by the target
			// asteroid. The currency type picks the button color and icon.
			var currencyType = BasesConfig.Instance.AsteroidUpgradePrices[AstroLords.Player.BaseView2.ShownBase.Type][_asteroid].ReturnQuantityTypeIfOneKey();

			_buyButtonBack.color = AtlasManager.GetCurrencyBackground(EntityContainer.EntityTypeToCurrencyType(currencyType));
			_currencyIcon.spriteName = AtlasManager.GetCurrencyPicName(EntityContainer.EntityTypeToCurrencyType(currencyType));

			_price.text = BasesConfig.Instance.AsteroidUpgradePrices[AstroLords.Player.BaseView2.ShownBase.Type][asteroid].ReturnQuantityIfOneKey().ToString();
		}

		_isShown = true;
	}

	public void OnBuyButtonPressed()
	{
		if( _asteroid == BasesConfig.BaseType.NONE)
			return;

		int price = BasesConfig.Instance.AsteroidUpgradePrices[AstroLords.Player.BaseView2.ShownBase.Type][_asteroid].ReturnQuantityIfOneKey();
		var entityType = BasesConfig.Instance.AsteroidUpgradePrices[AstroLords.Player.BaseView2.ShownBase.Type][_asteroid].ReturnQuantityTypeIfOneKey();
            
		// Only Deuterium, Tritium and Credits shortfalls show an alert; for any other type the
		// purchase stops silently.
		if(price > PlayerModel.CurrPlayer.EntitiesCount(entityType))
		{
			switch(entityType)
			{
			case EntityType.Deuterium:
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
				break;
			case EntityType.Tritium:
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughTritium);
				break;
			case EntityType.Credits:
				PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughCredits);
				break;
			}

			return;
		}

		// Show confirmation popup
		SpendingConfirmationPopup.Show(OnBuyConfirmed, AstroLordsLocalization.getValue("BUY_PREMIUM_ASTEROID_CONFIRMATION_QUESTION"), price, EntityContainer.EntityTypeToCurrencyType(entityType));
	}

	/// <summary>
	/// Receives the answer from the confirmation opened by OnBuyButtonPressed. On yes it closes the
	/// buy window and every popup before sending the change for the shown base.
	/// </summary>
	public void OnBuyConfirmed(bool confirmed)
	{
		if(!confirmed)
			return;

		BuyPremiumAsteroidView.Instance.Close();
		PopUpController.Instance.closeAllPopups();

		BaseClient.ChangeAsteroidType(BaseView2.ShownBaseId, _asteroid);
	}

	private void OnDisable()
	{
		// Hiding destroys the render camera, and clearing _isShown lets OnEnable redraw it.
		_icon3D.Hide();
		_isShown = false;
	}

	private void OnEnable()
	{
		if(_asteroid == BasesConfig.BaseType.NONE)
			return;

		ShowAsteroid(_asteroid);
	}
}
