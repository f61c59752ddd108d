/*
 * On press or click, opens a popup named after _sceneName with its first letter upper-cased; for
 * example, "shop" opens "Shop". StartLoadingScene ignores an empty name, a call within 0.5 s of
 * the previous one, and a call while _async is still running.
 */
using System;
using UnityEngine;
using System.Collections;

public class LoadLevelAsynBehaviour : BaseBehaviour {
	[SerializeField]
	private string _sceneName;

	private AsyncOperation _async;
	private float _time;

	public event Action OnLoadingComplete;

	/// <summary>
	/// If OnPress and OnClick both arrive within 0.5 s, the time check in StartLoadingScene drops
	/// the second.
	/// </summary>
	void OnPress (bool isPressed)
	{
		if (enabled && isPressed)
		{
			StartLoadingScene();
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			StartLoadingScene();
		}
	}

	public void StartLoadingScene()
	{
		if (string.IsNullOrEmpty(_sceneName))
			return;

		// _time starts at 0, so presses in the first 0.5 s of game time are ignored as well: at
		// Time.time 0.3, 0.3 - 0 is under 0.5.
		if (Time.time - _time < 0.5f)
			return;

		if (_async != null && !_async.isDone)
			return;

		_time = Time.time;
        
        var popUpName = Char.ToUpper(_sceneName[0]) + _sceneName.Substring(1);
		PopUpController.Instance.showPopUp(popUpName);
	}

    private void NameToApper()
    {
        var name = _sceneName[0].ToString();
        name.ToUpper();
        _sceneName.Insert(0, name);
    }

	public bool LoadingComplete
	{
		get { return _async != null && _async.isDone; }
	}

	public void Reset()
	{
		_async = null;
	}

    /// <summary>
    /// Run as a coroutine, yielding the AsyncOperation resumes it once the operation finishes; it
    /// then raises OnLoadingComplete if anyone subscribed.
    /// </summary>
    IEnumerator WaitingLoadingAndRaisingEvent()
    {
        yield return _async;
        if (OnLoadingComplete != null)
        {
            OnLoadingComplete();
        }
    }
}
