using UnityEngine;

/// <summary>
/// Builds sprites from code for storage and shop slots: a new child of the parent holding a sprite
/// of the layout's default atlas, placed and sized by its local position and scale.
/// </summary>
public static class NGUIToolsHelper
{
    /// <summary>
    /// Adds a sliced sprite. A depth below zero keeps the depth the new widget gets by default,
    /// above every widget already under the parent.
    /// </summary>
    public static UISlicedSprite AddUISlicedSprite(string spriteName, Vector3 scale, Vector3 position, GameObject parent, int depth = -1)
    {
        return Add<UISlicedSprite>(spriteName, scale, position, parent, depth);
    }

    public static UISprite AddUISprite(string spriteName, Vector3 scale, Vector3 position, GameObject parent, int depth)
    {
        return Add<UISprite>(spriteName, scale, position, parent, depth);
    }

    private static T Add<T>(string spriteName, Vector3 scale, Vector3 position, GameObject parent, int depth) where T : UISprite
    {
        T sprite = NGUITools.AddWidget<T>(parent);
        sprite.atlas = AtlasManager.GetDefaultAtlas();
        sprite.spriteName = spriteName;
        if (depth >= 0)
        {
            sprite.depth = depth;
        }
        Transform t = sprite.transform;
        t.localPosition = position;
        t.localScale = scale;
        return sprite;
    }
}
