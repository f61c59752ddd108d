/// <summary>
/// Shows or hides a UISprite from incoming data and sets that data as its atlas. Null data, or data
/// whose converted text is empty, disables the sprite. Otherwise the data is cast to UIAtlas, so it
/// must be one.
/// </summary>
public class SpriteAtlasObserverBehaviour : DataObserverBehaviour
{
	private UISprite _sprObserver;

	public override void Init()
	{
		_sprObserver = GetComponent<UISprite>();		
		base.Init();
	}

    protected override void DataHasChanged(string key, object data)
    {
        if (null == _sprObserver)
        {
            return;
        }

        _sprObserver.enabled = !(null == data);

        if (data == null)
        {
            return;
        }

        string atlasName = ConvertValue(data);

        if (string.IsNullOrEmpty(atlasName))
        {
            _sprObserver.enabled = false;
            return;
        }

        _sprObserver.atlas = (UIAtlas)data;

    }
}
