/*
 * Downloads pictures by URL into UITexture views and keeps a bounded cache of the results. Each
 * cache entry tracks one URL, the views that should show it and the callbacks waiting for it, so
 * repeat requests for a URL reuse the entry instead of downloading again. New entries go to the
 * front of the list. When the list grows past the configured maximum, one finished entry is
 * evicted, preferring one that no active view shows. Downloads run as coroutines on
 * MonoBehaviourInstance, with up to three attempts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PicturesDownloadManager
{
    /// <summary>
    /// Cache entry for one URL; views and callbacks added while IsDownloading is true are served
    /// when the texture arrives.
    /// </summary>
    private class PicDownload
    {
        public readonly string URL;
        public Texture2D Pic { get; private set; }

        public bool IsDownloading { get; private set; }
        
        private List<System.Action<bool>> _onResponse;
        private IEnumerable<System.Action<bool>> OnResponse
        {
            get { return _onResponse; }
        }

        private List<UITexture> _views;
        /// <summary>
        /// Set by Destroy; a download that finishes later is ignored, so an evicted entry does not
        /// touch views again.
        /// </summary>
        private bool _isDestroyed;

        public PicDownload(string URL, UITexture view, System.Action<bool> onResponse)
        {
            this.URL = URL;

            _onResponse = new List<System.Action<bool>>();
            AddResponse(onResponse);

            Pic = null;
            IsDownloading = true;

            _views = new List<UITexture>();

            if (view != null)
            {                
                _views.Add(view);                                
            }

            _isDestroyed = false;
        }

        public bool ActiveViewsExist()
        {
            foreach (UITexture view in _views)
            {
                // Unity's null check also catches destroyed views, so stale entries in _views do
                // not count as active.
                if (view != null && view.gameObject != null && view.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddResponse(System.Action<bool> onResponse)
        {
            if (onResponse != null)
            {
                _onResponse.Add(onResponse);
            }
        }

        /// <summary>
        /// Unlike the constructor, this has no null check; GetPicture calls it only with a non-null
        /// view.
        /// </summary>
        public void AddView(UITexture view)
        {
            _views.Add(view);
        }

        public void RemoveView(UITexture view)
        {            
            _views.Remove(view);            
        }

        public void OnTextureDownloaded(Texture2D texture)
        {
            if (_isDestroyed)
            {
                return;
            }

            // A failed download, delivered as null, is replaced by the no-avatar texture before
            // views and callbacks receive it.
            if (texture == null)
            {
                texture = PlayerShortInfoManager.NoAvatarTexture;
            }

            IsDownloading = false;
            Pic = texture;
            string viewNames = string.Empty;

            foreach (UITexture view in _views)
            {
                if (view != null)
                {
                    view.mainTexture = texture;
                    viewNames += view.GetFullName() + " ";
                    view.gameObject.SetActive(true);
                }
            }
            
            // Each callback runs once and the list is then cleared, so later requests for this URL
            // are answered directly by GetPicture.
            foreach (System.Action<bool> onResponseVar in OnResponse)
            {
                onResponseVar(texture != null);
            }

            _onResponse.Clear();
        }
        
        /// <summary>
        /// Hides and clears the entry's views and reports failure to any pending callbacks before
        /// marking the entry destroyed.
        /// </summary>
        public void Destroy()
        {
            if (_isDestroyed)
            {
                return;
            }

            IsDownloading = false;
            Pic = null;
            string viewNames = string.Empty;

            foreach (UITexture view in _views)
            {
                if (view != null)
                {
                    view.mainTexture = null;
                    viewNames += view.GetFullName() + " ";
                    view.gameObject.SetActive(false);
                }
            }

            foreach (System.Action<bool> onResponseVar in OnResponse)
            {
                onResponseVar(false);
            }

            _onResponse.Clear();

            _isDestroyed = true;
        }
    }

    /// <summary>
    /// Total attempts per download, including the first.
    /// </summary>
    private const int DownloadTriesCount = 3;
    private static List<PicDownload> _pics = new List<PicDownload>();

    public static int MaxCachedPicturesCount
    {
        get { return ConfigGeneralVisualization.Instance.MaxDownloadedPics; }
    } 

    /// <summary>
    /// Drops the entries without calling Destroy, so downloads already running still deliver to
    /// their views.
    /// </summary>
    public static void Clear()
    {
        _pics.Clear();
    }

    public static void Init()
    {
        Clear();
    }

    private static void RemoveView(UITexture view)
    {
        foreach (PicDownload picDownload in _pics)
        {
            picDownload.RemoveView(view);
        }
    }

    public static void GetPicture(string url, UITexture view, System.Action<bool> onResponse)
    {       
        // A view shows only its latest request, so it is hidden and detached from every entry
        // before being attached again.
        if (view != null)
        {
            view.gameObject.SetActive(false);
            RemoveView(view);
        }

        foreach (PicDownload picDownload in _pics)
        {
            if (picDownload.URL == url)
            {
                if (view != null)
                {
                    picDownload.AddView(view);
                }

                // While the download is still running, the view attached above gets the texture on
                // arrival, so only the callback needs queuing.
                if (picDownload.IsDownloading)
                {
                    picDownload.AddResponse(onResponse);
                }                
                else
                {
                    if (view != null)
                    {
                        view.mainTexture = picDownload.Pic;
                        view.gameObject.SetActive(true);
                    }
                    
                    if (onResponse != null)
                    {
                        onResponse(picDownload.Pic != null);
                    }
                }

                return;
            }
        }

        PicDownload newDownload = new PicDownload(url, view, onResponse);
        _pics.Insert(0, newDownload);

        // Example with a maximum of 3: after the insert, [new, A downloading, B shown, C hidden]
        // holds 4 entries. A is skipped, B sets indToRemove to 2, and C sets both indexes to 3, so
        // C is destroyed. At most one entry is removed per call.
        if (_pics.Count > MaxCachedPicturesCount)
        {
            int indToRemove = -1;
            int indUnused = -1;

            // Skips the new entry at 0 and entries still downloading. Picks the highest index with
            // no active views, which is the oldest unused entry. If every remaining entry is in
            // use, the oldest of them goes; if none remains, nothing is removed.
            for (int i = 1; i < _pics.Count; i++)
            {
                if (_pics[i].IsDownloading)
                {
                    continue;
                }

                indToRemove = i;

                if (!_pics[i].ActiveViewsExist())
                {
                    indUnused = i;
                }
            }

            if (indUnused >= 0)
            {
                indToRemove = indUnused;
            }

            if (indToRemove >= 0)
            {
                _pics[indToRemove].Destroy();
                _pics.RemoveAt(indToRemove);
            }
        }

        // The closure targets newDownload even if that entry is evicted before the download ends;
        // in that case the destroyed flag makes the call a no-op.
        MonoBehaviourInstance.Instance.StartCoroutine(
            DownloadingPic(
                url,
                DownloadTriesCount,             
                (texture) =>
                {                    
                    newDownload.OnTextureDownloaded(texture);                    
                }));      
    }

    private static IEnumerator DownloadingPic(string url, int triesCount, System.Action<Texture2D> onResponse)
    {
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            if (onResponse != null)
            {
                // Unity's non-readable texture is delivered, so scripts cannot read its pixels.
                onResponse(www.textureNonReadable);
            }
        }
        else
        {
            // Retries by starting a fresh coroutine with one attempt fewer; starting at 3,
            // failures at 3, 2 and 1 end with a null result.
            if (triesCount > 1)
            {
                MonoBehaviourInstance.Instance.StartCoroutine(DownloadingPic(url, triesCount - 1, onResponse));
            }
            else
            {
                if (onResponse != null)
                {
                    onResponse(null);
                }
            }
        }
    }
}
