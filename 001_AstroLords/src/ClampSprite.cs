/*
 * Fits an NGUI sprite inside a width-by-height box and can run in edit mode. Clamp first resets
 * the scale to the atlas sprite's outer size. It then lets NGUIUtils scale it relatively within
 * _width and _height, enlarging it only when _scaleUp is set. Update re-clamps only when the
 * watched state changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClampSprite : MonoBehaviour
{
    [SerializeField]
    UISprite _sprite;
    [SerializeField]
    int _width = 35, _height = 35;
    [SerializeField]
    bool _scaleUp;

    float prevWidth, prevHeight;
    Transform _cachedTransform;
    string _currSpriteName = string.Empty;

    void Awake()
    {
        if (_sprite == null)
        {
            _sprite = GetComponent<UISprite>();
            if (_sprite == null)
                return;
        }

        // Clamp returns early when _cachedTransform is null, and this call runs before
        // _cachedTransform is assigned below.
        Clamp();

        _cachedTransform = _sprite.transform;
        _currSpriteName = _sprite.spriteName;
    }

    void OnEnable()
    {
        Clamp();
    }

    void Update()
    {

        // When no UISprite was found in Awake, the component stays inactive for good.
        if (_sprite == null || _cachedTransform == null)
        {
            return;
        }

        //由于js版的性能问题,NGUI之前的代码会频繁地调用Clamp，在UI比较复杂的面板中会有点点cpu开销。
        //做了以下修改，只在几个关键属性发生变化时才调用Clamp，一定程度上会有性能上的提升
        if (_sprite.spriteName != _currSpriteName ||
            _cachedTransform.localScale.x > _width ||
            _cachedTransform.localScale.y > _height ||
            prevWidth != _cachedTransform.localScale.x ||
            prevHeight != _cachedTransform.localScale.y)
        {
            Clamp();
        }

    }

    void Clamp()
    {
        // The sprite must resolve to an atlas entry; otherwise the scale is left untouched.
        if (_sprite == null || _cachedTransform == null || _sprite.GetAtlasSprite() == null)
        {
            return;
        }
        _sprite.transform.localScale = new Vector3(_sprite.GetAtlasSprite().outer.width,
                                                   _sprite.GetAtlasSprite().outer.height, 1);
        NGUIUtils.ClampSpriteScaleRelatively(_sprite, _width, _height, _scaleUp);

        //以下的赋值对`localScale`的SET操作用于Clamp检查.
        prevWidth = _cachedTransform.localScale.x;
        prevHeight = _cachedTransform.localScale.y;

        _currSpriteName = _sprite.spriteName;
    }

}
