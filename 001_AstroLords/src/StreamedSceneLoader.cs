/*
 * Scene bundle loader whose bundle names are the scene names unchanged, ignoring quality, stored
 * as .txt files.
 */
using System;

public class StreamedSceneLoader : AssetBundleLoader
{
    public StreamedSceneLoader(string remotePath, Action OnChecksumsDownloaded)
        : base(remotePath, ".txt", OnChecksumsDownloaded)
    {
    }

    protected override string AssetNameToAssetBundleName(string sceneName, string qualityLevel)
    {
        return sceneName;
    }
}
