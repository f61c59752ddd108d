using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A UI atlas whose texture is loaded apart from it, in the resource quality in use. With memory
/// managed the texture is kept only while some widget retains the atlas.
/// </summary>
public class ManagedAtlas
{
    private readonly UIAtlas _atlas;
    private readonly string _texturePath;
    private readonly bool _manageMemory;
    private readonly HashSet<UIWidget> _retainers = new HashSet<UIWidget>();
    private Texture _texture;
    private string _textureQuality;

    public ManagedAtlas(UIAtlas atlas, string texturePath, bool manageMemory)
    {
        _atlas = atlas;
        _texturePath = texturePath;
        _manageMemory = manageMemory;
    }

    public UIAtlas Atlas
    {
        get { return _atlas; }
    }

    /// <summary>
    /// The texture in the quality it was loaded in, null while not loaded.
    /// </summary>
    public Texture Texture
    {
        get { return _texture; }
    }

    /// <summary>
    /// The texture has been loaded once, so loading it again needs no download.
    /// </summary>
    public bool IsCached { get; private set; }

    public bool IsTexturePreloaded
    {
        get { return _texture != null; }
    }

    public bool IsTexturePreloading { get; private set; }

    public float PreloadingProgress
    {
        get { return IsTexturePreloaded ? 1f : 0f; }
    }

    public IEnumerator PreloadingTextureAndSettingIt()
    {
        IsTexturePreloading = true;
        // Gives the frame back once before loading, as a download would.
        yield return null;
        LoadTexture(QualityResourcesController.GetCurrResourceQuality());
        IsTexturePreloading = false;
    }

    private void LoadTexture(string quality)
    {
        _texture = Resources.Load(quality + "/" + _texturePath, typeof(Texture2D)) as Texture;
        _textureQuality = quality;
        if (_texture == null)
            Debug.LogError("ManagedAtlas: texture not found by path: " + quality + "/" + _texturePath);
        else
            IsCached = true;
    }

    public void UnloadTexture()
    {
        _texture = null;
        _textureQuality = null;
    }

    /// <summary>
    /// Loads the texture again when the resource quality has changed since it was loaded.
    /// </summary>
    public void UpdateTextureQuality()
    {
        string quality = QualityResourcesController.GetCurrResourceQuality();
        if (_textureQuality != quality)
            LoadTexture(quality);
    }

    public void Retain(UIWidget caller)
    {
        _retainers.Add(caller);
        if (_manageMemory)
        {
            if (!IsTexturePreloaded && !IsTexturePreloading)
                LoadTexture(QualityResourcesController.GetCurrResourceQuality());
            else if (IsTexturePreloaded)
                UpdateTextureQuality();
        }
    }

    public void Release(UIWidget caller)
    {
        _retainers.Remove(caller);
        if (_manageMemory && _retainers.Count == 0)
            UnloadTexture();
    }
}
