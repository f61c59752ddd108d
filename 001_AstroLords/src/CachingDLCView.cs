/*
 * Downloads DLC scene content in the background in a fixed order and shows one progress bar per
 * scene. When DLC is off or preloading is on, Start hides every bar and Update does nothing.
 * Otherwise DownloadNextScene starts a coroutine for the first scene in OrderedSceneToDownload
 * that is not yet available, and the completion callback clears the static _isCachingSceneAssets
 * flag. Update watches for that flag to differ from the per-instance copy, then starts the next
 * download and redraws the bars. UpdateProgressbars feeds the current cache progress to the bar of
 * the scene being cached on every frame.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using UnityEngine;
using System.Collections.Generic;

public class CachingDLCView : MonoBehaviour
{
	[SerializeField] private CachingDLCViewItem _loadingBaseVisualizer;
	[SerializeField] private CachingDLCViewItem _loadingArenaVisualizer;
	[SerializeField] private CachingDLCViewItem _loadingBattleVisualizer;
	[SerializeField] private CachingDLCViewItem _loadingHangarVisualizer;
	[SerializeField] private CachingDLCViewItem _loadingOortVisualizer;
	[SerializeField] private GameObject _loadingVisualizer;

	/// <summary>
	/// Download order. IsDownloadingWebDLC checks only the last entry.
	/// </summary>
	private static readonly List<string> OrderedSceneToDownload = new List<string>()
	{
		"base",
		"hangar",
		"fight",
        "oortCloud"
	};


    /// <summary>
    /// True while the last scene in the order still can't be loaded. With the four entries above,
    /// it checks "oortCloud".
    /// </summary>
    public static bool IsDownloadingWebDLC
    {
        get
        {
            var oceneToCache = OrderedSceneToDownload[OrderedSceneToDownload.Count - 1];
            return !DLC.IsSceneLoadingAvailable(oceneToCache);
        }
    }

	/// <summary>
	/// "fight" maps to the arena bar. No name maps to _loadingBattleVisualizer, so only
	/// HideAllItems touches it. Unknown names give null, and every caller skips null.
	/// </summary>
	private CachingDLCViewItem GetSceneLoadingVisualizer(string sceneName)
	{
		if (sceneName == "base")
			return _loadingBaseVisualizer;
		if (sceneName == "hangar")
			return _loadingHangarVisualizer;
		if (sceneName == "fight")
			return _loadingArenaVisualizer;
	    if (sceneName == "oortCloud")
	        return _loadingOortVisualizer;
		return null;
	}

	void Start()
	{
		if (!AppGlobalVariables.UseDLC || DLC.Instance.TurnOnPreloading)
		{
			HideAllItems();
			return;
		}

		DownloadNextScene();
		UpdateView();
	}

	/// <summary>
	/// The static flag is shared by all instances and survives scene changes. The instance field
	/// records the flag value last drawn by UpdateView.
	/// </summary>
	bool _isShowingCachingSceneAssets = false;
	private static bool _isCachingSceneAssets = false;
	void Update()
	{
		if (!AppGlobalVariables.UseDLC || DLC.Instance.TurnOnPreloading) {
			return;
		}

		UpdateProgressbars();

		// A mismatch means a download started or ended since the last redraw. For example, a
		// callback sets the flag to false, so DownloadNextScene starts the next scene and sets it
		// true again. UpdateView then copies the value, so this branch runs once per change.
		if (_isShowingCachingSceneAssets != _isCachingSceneAssets)
		{
			DownloadNextScene();
			UpdateView();
		}
	}

	
	/// <summary>
	/// Any serialized reference may be unassigned, so nulls are skipped.
	/// </summary>
	private void HideAllItems()
	{
		var allLoaders = new List<CachingDLCViewItem>()
		{
			_loadingBaseVisualizer,
			_loadingArenaVisualizer,
			_loadingBattleVisualizer,
			_loadingHangarVisualizer,
			_loadingOortVisualizer
		};

		foreach (var loadingVisualization in allLoaders)
		{
			if (loadingVisualization != null)
			{
				loadingVisualization.gameObject.SetActive(false);
			}
		}
	}

	private void DownloadNextScene()
	{
		string sceneToCache = GetNeededCachingScene();
		Debug.Log("sceneToCache = " + sceneToCache);
		if (!string.IsNullOrEmpty(sceneToCache))
		{
			_isCachingSceneAssets = true;
			// The base scene uses LoadingBaseFullBundles with its own callback, and every other
			// scene uses CachingSceneAssets.
			if (sceneToCache != "base")
			{
				MonoBehaviourInstance.Instance.StartCoroutine (LoadingSceneController.Instance.CachingSceneAssets (sceneToCache, OnCachingFinished));
			}
			else
			{
				MonoBehaviourInstance.Instance.StartCoroutine (LoadingSceneController.Instance.LoadingBaseFullBundles (OnBaseFullBundlesDownloadedDuringPlay));
			}
		}
	}

	private void OnCachingFinished()
	{
		Debug.Log("caching scene finished");
		_isCachingSceneAssets = false;
	}


	/// <summary>
	/// Besides clearing the shared flag, this runs the base-view and SyncCommand calls once the
	/// full base bundles have arrived during play.
	/// </summary>
	private void OnBaseFullBundlesDownloadedDuringPlay()
	{
		_isCachingSceneAssets = false;
		AstroLords.Player.BaseView2.MakeNextHideAsteroidDestroyAsteroid ();
		SyncCommand.Send (null);
		Debug.Log ("---BASE starter changing to base full---");
	}

	/// <summary>
	/// For each scene: the bar is shown for the scene now being cached, shown and reset to zero for
	/// scenes not yet cached, and hidden for cached ones. With DLC off, every bar is hidden.
	/// </summary>
	private void UpdateView()
	{
		if (AppGlobalVariables.UseDLC)
		{
			_isShowingCachingSceneAssets = _isCachingSceneAssets;
			string sceneName = LoadingSceneController.Instance.CachedSceneName;
			for (int j = 0; j < OrderedSceneToDownload.Count; j++)
			{
				var visualizator = GetSceneLoadingVisualizer(OrderedSceneToDownload[j]);
				if (visualizator == null)
					continue;

				if (sceneName == OrderedSceneToDownload[j])
				{
					visualizator.gameObject.SetActive(true);
				}
				else if (!LoadingSceneController.IsSceneCached(OrderedSceneToDownload[j]))
				{
					visualizator.gameObject.SetActive(true);
					visualizator.UpdateProgress(0f);
				}
				else
				{
					visualizator.gameObject.SetActive(false);
				}
			}

		}
		else
		{
			for (int j = 0; j < OrderedSceneToDownload.Count; j++)
			{
				var visualizator = GetSceneLoadingVisualizer(OrderedSceneToDownload[j]);
				if (visualizator == null)
					continue;

				visualizator.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The list holds no duplicates, so at most one active bar, the one matching CachedSceneName,
	/// changes each frame. The others keep what UpdateView set.
	/// </summary>
	private void UpdateProgressbars()
	{
		for (int j = 0; j < OrderedSceneToDownload.Count; j++)
		{
			var visualizator = GetSceneLoadingVisualizer(OrderedSceneToDownload[j]);
			if (visualizator == null)
				continue;

			if (!visualizator.gameObject.activeInHierarchy)
				continue;

			if (LoadingSceneController.Instance.CachedSceneName != OrderedSceneToDownload[j])
				continue;

			visualizator.UpdateProgress(LoadingSceneController.Instance.CacheProgress);
		}
	}

	/// <summary>
	/// Returns empty while a download is running, so only one runs at a time, and also empty once
	/// every scene is available. Otherwise it returns the first unavailable scene in order. For
	/// example, with "base" and "hangar" available, it returns "fight".
	/// </summary>
	private string GetNeededCachingScene()
	{
		if (_isCachingSceneAssets)
			return string.Empty;

		var sceneToCache = string.Empty;
		for (int i = 0; i < OrderedSceneToDownload.Count; i++)
		{
			if (!LoadingSceneController.IsSceneAvailable(OrderedSceneToDownload[i]))
			{
				sceneToCache = OrderedSceneToDownload[i];
				break;
			}
		}

		if (string.IsNullOrEmpty(sceneToCache))
			return string.Empty;

		return sceneToCache;
	}
}
