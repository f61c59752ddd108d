/*
 * Turns data into a sprite name, with an optional format string, and shows it only when the
 * sprite's atlas has a matching sprite. A name containing "_special" shows the sprite named by the
 * text before that marker and adds a magenta ping-pong color tween. It can also make the sprite
 * pixel perfect and then apply a scale factor.
 */
using System;
using UnityEngine;
using System.Linq;

public class SpriteObserverBehaviour : DataObserverBehaviour
{
	[SerializeField] private bool _makePixelPerfect;
    [SerializeField] private string _atlasKey;
    [SerializeField] protected string _format;
    [SerializeField]
    private TweenColor _specialTweener = null;
    private UISprite _sprObserver;

    [SerializeField]
    private float _scaleFactor = 1;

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

        // Null data disables the sprite and stops here.
        _sprObserver.enabled = !(null == data);

        if (data == null)
        {
            return;
        }

        string spriteName = ConvertValue(data);

        if (string.IsNullOrEmpty(spriteName))
        {
            _sprObserver.enabled = false;
            return;
        }

        // A sprite matches by exact name, or by the part before "_special". For example,
        // "ship_special" matches a sprite named "ship".
        if (_sprObserver.atlas.spriteList.Any(s => s.name == spriteName || (spriteName.Contains("_special") && s.name == spriteName.Remove(spriteName.IndexOf("_special")))))
        {
            _sprObserver.gameObject.SetActive(true);
            _sprObserver.spriteName = spriteName;
            // The tween is reset and the color set to white on each update, so a plain name drops
            // any earlier special effect.
            if (_specialTweener != null)
            {
                _specialTweener.enabled = false;
                _sprObserver.color = Color.white;
            }
            if (spriteName.Contains("_special"))
            {
                _sprObserver.spriteName = spriteName.Remove(spriteName.IndexOf("_special"));
                // The TweenColor is added once per object and then re-enabled on later special
                // names.
                if (_sprObserver.GetComponent<TweenColor>() == null)
                {
                    var tweener = _sprObserver.gameObject.AddComponent<TweenColor>();
                    tweener.style = UITweener.Style.PingPong;
                    tweener.to = Color.magenta;
                    tweener.Play(true);
                    _specialTweener = tweener;
                }
                _sprObserver.GetComponent<TweenColor>().enabled = true;
            }
        }
        else
        {
            // When there is no match, the whole object is hidden, not just the sprite.
            _sprObserver.gameObject.SetActive(false);
        }

        if (_makePixelPerfect)
        {
            makePixelPerfect();
        }
    }

    protected virtual void makePixelPerfect()
    {
        _sprObserver.MakePixelPerfect();


        // The scale factor multiplies the size that MakePixelPerfect just set.
        _sprObserver.transform.localScale = _sprObserver.transform.localScale * _scaleFactor;
    }

    protected override string ConvertValue(object objValue)
    {
        // A format shorter than two characters counts as unset and falls back to the base
        // conversion.
        if(_format == null || _format.Length < 2)
        {
            return base.ConvertValue(objValue);
        } 

        return string.Format(_format, objValue);
    }
}
