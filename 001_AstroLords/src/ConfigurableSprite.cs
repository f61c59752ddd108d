/// <summary>
/// Holds a sprite name, an atlas name and an image URL, and shows them either as an atlas sprite or
/// as a downloaded texture. The atlas sprite is used when there is no URL or the resource quality
/// index is 0. Otherwise the sprite is hidden and PicturesDownloadManager fills the texture while a
/// waiting indicator shows. The download callback only hides that indicator.
/// </summary>
public class ConfigurableSprite
{
	public readonly string SpriteName;
	public readonly string AtlasName;
	public readonly string URL;

	public ConfigurableSprite(string spriteName, string atlasName, string url)
	{
		SpriteName = spriteName;
		AtlasName = atlasName;
		URL = url;
	}

	public void Show(UISprite sprite, UITexture texture = null, WaitingArrowWithBlackout textureDownloadingWaiting = null)
	{
		if(textureDownloadingWaiting != null)
		{
			textureDownloadingWaiting.Hide();
		}
		
		if(string.IsNullOrEmpty(URL)
			|| QualityResourcesController.GetCurrResourceQualityInd() == 0
		)
		{
			sprite.gameObject.SetActive(true);
			
			if(!string.IsNullOrEmpty(AtlasName))
			{
				sprite.atlas = AtlasManager.GetAtlasByName(AtlasName);
			}
			
			if(!string.IsNullOrEmpty(SpriteName))
			{
				sprite.spriteName = SpriteName;
			}
			
			// Turning the object off and on again runs its OnDisable and OnEnable after the new
			// atlas and sprite name are set.
			sprite.gameObject.SetActive(false);
			sprite.gameObject.SetActive(true);

			if(texture != null)
			{
				texture.gameObject.SetActive(false);
			}
		}
		else
		{
			if(sprite != null)
			{
				sprite.gameObject.SetActive(false);
			}
			texture.gameObject.SetActive(false);
			if(textureDownloadingWaiting != null)
			{
				textureDownloadingWaiting.ShowWaiting();
			}
			
			PicturesDownloadManager.GetPicture(
				URL,
				texture,
				delegate(bool success)
				{
				OnPicDownloaded(
					textureDownloadingWaiting);
				}
			);
		}
	}

	static void OnPicDownloaded(
		WaitingArrowWithBlackout textureDownloadingWaiting
	)
	{
		if(textureDownloadingWaiting != null)
		{
			textureDownloadingWaiting.Hide();
		}
	}
}
