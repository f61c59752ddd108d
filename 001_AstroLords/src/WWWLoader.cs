using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads a URL and hands the bytes, or the error, to a callback when done.
/// </summary>
public static class WWWLoader
{
    /// <summary>
    /// The returned WWW tells the progress while the download runs.
    /// </summary>
    public static WWW Load(string url, Action<byte[], string> onLoaded)
    {
        var www = new WWW(url);
        MonoBehaviourInstance.Instance.StartCoroutine(WaitingForDownload(www, onLoaded));
        return www;
    }

    private static IEnumerator WaitingForDownload(WWW www, Action<byte[], string> onLoaded)
    {
        yield return www;
        if (onLoaded != null)
            onLoaded(string.IsNullOrEmpty(www.error) ? www.bytes : null, www.error);
    }
}
