/*
 * Downloads a URL with a timeout on each attempt and a limited number of retries. The caller runs
 * Downloading as a coroutine, polls IsDone, and then reads Success, Text or Error.
 */
using System.Collections;
using UnityEngine;

public class WWWExtension
{
    public bool IsDone { get; private set; }
    public bool Success { get; private set; }
    public string URL { get {return _www.url;} }
    public string Text { get {return _www.text;} }
    public string Error
    {
        get
        {
            if (!IsDone)
                return "NOT_DONE_YET";

            if (_currTry >= _tries)
                return "ALL_TRIES_TIMEOUT";
            
            return _www.error;
        }
    }

    private WWW _www;
    private string _url;
    private float _timeout;
    private int _tries;
    private float _currDownloadingTime;
    private int _currTry;

    public WWWExtension(string url, float timeout = 3f, int tries = 5)
    {
        _url = url;
        _timeout = timeout;
        _tries = tries;
        _currDownloadingTime = float.MaxValue;
        _currTry = 0;
        IsDone = false;
        Success = false;
    }

    public IEnumerator Downloading()
    {
        while (_currTry < _tries)
        {
            _www = new WWW(_url);
            _currDownloadingTime = 0;
            bool timedOut = false;
            while (!_www.isDone)
            {
                yield return new WaitForEndOfFrame();
                // Time is counted in frame deltas after each end of frame. With the defaults of 3
                // s and 5 tries, the wait can reach about 15 s before giving up.
                _currDownloadingTime += Time.deltaTime;

                if (_currDownloadingTime > _timeout)
                {
                    timedOut = true;
                    Debug.Log("WWWExtension.Downloading timed out once");
                    break;
                }
            }

            if (timedOut)
            {
                _currTry++;
            }
            else
            {
                IsDone = true;
                Success = string.IsNullOrEmpty(_www.error);
                yield break;
            }
        }
        // Reached only when every attempt timed out. Success stays false, and Error reports
        // ALL_TRIES_TIMEOUT because _currTry now equals _tries.
        IsDone = true;
    }
}
