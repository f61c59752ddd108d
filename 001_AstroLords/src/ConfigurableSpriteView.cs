/*
 * Shows a ConfigurableSprite in a scene object as either an atlas sprite or a texture downloaded
 * from its URL, with an optional frame stretched around whichever is visible. Show picks the path.
 * OnPicDownloaded finishes the download path only if the model still has the same URL. Clear hides
 * every part and drops the model.
 */
using UnityEngine;

using Assets.Scripts.AstroLords.Config;
using AstroLords;
using AstroLords.Observers;
using AstroLords.Base;
using Assets.Scripts.Base.Logic;


public class ConfigurableSpriteView : MonoBehaviour
{
	[SerializeField]
	UISprite _sprite;

	[SerializeField]
	UITexture _texture;
	
	[SerializeField]
	WaitingArrowWithBlackout _textureDownloadingWaiting;

	[SerializeField]
	UISprite _maxSizeBackground;

	[SerializeField]
	UIStretch _frame;

	[SerializeField]
	bool _canDownloadAtLowMemory;

	/// <summary>
	/// Current model; OnPicDownloaded compares against it to drop results from an earlier Show.
	/// </summary>
	ConfigurableSprite _model;


	public void Show(string url, string spriteName, string atlasName)
	{
		Show(new ConfigurableSprite(spriteName, atlasName, url));
	}

	public void Show(ConfigurableSprite model)
	{
		_model = model;

		if(_model == null)
		{
			Clear();
			return;
		}
		
		// The atlas path is taken when there is no URL, or when memory is low and this view may
		// not download then.
		if(string.IsNullOrEmpty(_model.URL)
			|| QualityResourcesController.LowOnMemory && !_canDownloadAtLowMemory
		)
		{
			// Only the desktop UI assigns an atlas, falling back to MainGUIAtlas; the mobile UI
			// keeps the sprite's current atlas.
			if(!AppGlobalVariables.MobileUI)
			{
				if(!string.IsNullOrEmpty(_model.AtlasName))
				{
					_sprite.atlas = AtlasManager.GetAtlasByName(_model.AtlasName);
				}
				else
				{
					_sprite.atlas = AtlasManager.GetAtlasByName("MainGUIAtlas");
				}
			}
			
			if(!string.IsNullOrEmpty(_model.SpriteName))
			{
				_sprite.spriteName = _model.SpriteName;
			}

			if(_maxSizeBackground != null)
			{
				AppUtils.AdjustSpriteToMaxSize(_sprite,
					_maxSizeBackground.transform.localScale.x,
					_maxSizeBackground.transform.localScale.y);
			}
			
			_sprite.gameObject.SetActive(true);
			if(_texture != null)
			{
				_texture.gameObject.SetActive(false);
			}
			if(_textureDownloadingWaiting != null)
			{
				_textureDownloadingWaiting.Hide();
			}
			if(_frame != null)
			{
				_frame.gameObject.SetActive(true);
				_frame.widgetContainer = _sprite;
			}
		}
		else
		{
			if(_sprite != null)
			{
				_sprite.gameObject.SetActive(false);
			}
			if(_frame != null)
			{
				_frame.gameObject.SetActive(false);
			}
			if(_textureDownloadingWaiting != null)
			{
				_textureDownloadingWaiting.ShowWaiting();
			}

			// The URL is copied for the callback, so a finished download can be matched to the
			// request that started it.
			var urlForCallback = _model.URL;
			PicturesDownloadManager.GetPicture(
				_model.URL,
				_texture,
				delegate(bool success) { OnPicDownloaded(_textureDownloadingWaiting, urlForCallback); });
		}
	}

	void OnPicDownloaded(WaitingArrowWithBlackout textureDownloadingWaiting, string downloadedURL)
	{
		if(_model == null
			|| downloadedURL != _model.URL
		)
		{
			return;
		}

		if(_texture != null)
		{
			_texture.gameObject.SetActive(true);
		}
		if(_frame != null)
		{
			_frame.gameObject.SetActive(true);
			_frame.widgetContainer = _texture;
		}

		if(textureDownloadingWaiting != null)
		{
			textureDownloadingWaiting.Hide();
		}
	}

	public void Clear()
	{
		_model = null;
		_sprite.gameObject.SetActive(false);
		_texture.gameObject.SetActive(false);
		if(_frame != null)
		{
			_frame.gameObject.SetActive(false);
		}
		_textureDownloadingWaiting.gameObject.SetActive(false);
	}
}
