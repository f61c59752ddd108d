/*
 * Runs the loading screen each frame. It combines a fixed share for earlier stages with the
 * controller's LoadingProgress into TotalProgress, eases a static visual value toward it, and
 * shows that value as a bar scale and a percentage. While new content loads, it rotates hints from
 * the controller and fetches each hint's image by URL, caching the textures and cross-fading them
 * in. Otherwise it refreshes old-content hints on a fixed timer and hides the image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingSceneView : MonoBehaviour
{
    public Transform progressBar;
    public UILabel progressLabel;
    public List<UILabel> HintLabels;
    [SerializeField] private GameObject _darker;

    [SerializeField] private float _minScale = 1f;
    [SerializeField] private float _maxScale = 10f;
    /// <summary>
    /// Share of the bar counted as done before this scene's own loading; the remaining 0.10 is
    /// filled by the controller's LoadingProgress.
    /// </summary>
    public const float ConfigsSceneLoadingProgressbarThreshhold = 0.90f;
    private float prevAsteroidScale = 0.0f;
    public static IndissolubleNumber _visualProgress;
    private Dictionary<string, Texture> _textures;
    [SerializeField]
    private UITexture _texture;
    private float _remainingTimeToShowHint;
    private const float ShowingHintDuration = 12f; // in seconds

    public static float TotalProgress;

    /// <summary>
    /// Maps progress from 0 to 1 onto the bar scale; with the defaults 1 and 10, progress 0.9 gives
    /// 1 + 0.9 * 9 = 9.1.
    /// </summary>
    private void SetScale(float progress)
    {
        progressBar.localScale = Vector3.one * Mathf.Lerp(_minScale, _maxScale, progress);
    }

    private void Start()
    {
                
        var ls = progressBar.gameObject.GetComponentsInChildren<UILabel>();
        foreach (var l in ls) {
            // Only labels whose text is exactly "Loading" get the localized string.
            if (l.text == "Loading") {
                l.text = AstroLordsLocalization.getValue("TUTORIAL_STEP1_LOADING");
            }
        }
        SetScale(ConfigsSceneLoadingProgressbarThreshhold);

        // если отображается не с экрана логина, обнуляем прогресс загрузки для анимации заполнения полоски
        if (LoadingSceneController.Instance.PreviousScene != "login")
            _visualProgress = new IndissolubleNumber(0.0022f, 0f);
        _textures = new Dictionary<string, Texture>();
        if (_texture != null)
            _texture.gameObject.SetActive(false);
    }

    private static float CalcTotalLoadingProgress()
    {
        if (LoginController.IsReadyToShowBase)
            return 1f;

        // For example, LoadingProgress 0.5 gives 0.9 + 0.5 * 0.1 = 0.95; once the base is ready,
        // the result is forced to 1.
        return ConfigsSceneLoadingProgressbarThreshhold + LoadingSceneController.Instance.LoadingProgress * (1f - ConfigsSceneLoadingProgressbarThreshhold);
    }

    private void Update()
    {
        if (progressBar == null || progressLabel == null)
            return;

        // сколько всего загружено в течение всего времени
        TotalProgress = CalcTotalLoadingProgress();
        // анимация заполнения полоски
        if (TotalProgress > _visualProgress.FloatValue)
            _visualProgress.SetTargetValue(TotalProgress, false);
        // The target is raised only when TotalProgress exceeds the current visual value, so the
        // bar never animates backward.
        _visualProgress.Update();
        float progressFloatValue = _visualProgress.FloatValue;
        // The bar is scaled only while loading the base scene; for other scenes it is hidden and
        // only the percentage label changes.
        if (LoadingSceneController.Instance.LoadingSceneName == "base"){
            SetScale(progressFloatValue);
		}
        else{
            progressBar.gameObject.SetActive(false);
        }
        int progress = Mathf.RoundToInt(_visualProgress.FloatValue * 100);
        progressLabel.text = string.Format("{0}%", progress);
        if (LoadingSceneController.Instance.IsLoadingNewContent)
        {
            _remainingTimeToShowHint -= Time.deltaTime;
            // The timer keeps counting down during fights, but no new hint is picked there.
            if (_remainingTimeToShowHint < 0 && LoadingSceneController.Instance.LoadingSceneName != "fight")
            {
                LoadingHint hint = LoadingSceneController.Instance.SetNextNewContentHint();
                _remainingTimeToShowHint = hint.ShowingTime;
                GetImage(hint.Address, OnTextureDownloaded);
            }
        }
        else
        {
            _remainingTimeToShowHint -= Time.deltaTime;
            if (_remainingTimeToShowHint < 0)
            {
                // Without new content, the old-content hint is refreshed every ShowingHintDuration
                // seconds and any hint image is hidden.
                LoadingSceneController.Instance.OnLoadingOldContent();
                _remainingTimeToShowHint = ShowingHintDuration;
                if (_texture != null)
                    _texture.gameObject.SetActive(false);
            }
        }

        foreach (UILabel label in HintLabels)
            label.text = LoadingSceneController.Instance.HintText;
    }

    private void OnTextureDownloaded(Texture obj)
    {
        Debug.Log("LOAD SUCCESS");
        if (_texture != null)
            _texture.gameObject.SetActive(true);
        StartCoroutine(ChangeTextureCoroutine(obj));
    }

    private IEnumerator ChangeTextureCoroutine(Texture obj)
    {
        if (_texture == null)
            yield break;
        // Alpha falls by Time.deltaTime each frame, so fading out from full opacity takes about
        // one second; the texture is then swapped and faded back in the same way.
        while (_texture.alpha > 0)
        {
            _texture.alpha -= Time.deltaTime;
            yield return null;
        }

        _texture.mainTexture = obj;
        while (_texture.alpha < 1)
        {
            _texture.alpha += Time.deltaTime;
            yield return null;
        }
    }


    private void GetImage(string url, System.Action<Texture> OnTextureDownload)
    {
        if (_texture == null || url.IsNullOrEmpty())
            return;

        // A cached texture is handed over at once; only a cache miss starts a download.
        if (_textures.ContainsKey(url))
            OnTextureDownload(_textures[url]);
        else
        {
            WWW www = new WWW(url);
            StartCoroutine(DownloadPng(www, url, OnTextureDownload));
        }
    }

    private IEnumerator DownloadPng(WWW www, string address, System.Action<Texture> OnTextureDownload)
    {
        yield return www;

        // check for errors
        if (string.IsNullOrEmpty(www.error))
        {
            // Stored under its URL so later hints with the same address reuse it; on error nothing
            // is cached and the callback is not called.
            _textures.Add(address, www.texture);
            OnTextureDownload(www.texture);
        }
        else
        {
            Debug.Log(string.Format("texture downloading failed, error = {0}, url={1}", www.error, www.url));
        }
    }
}
