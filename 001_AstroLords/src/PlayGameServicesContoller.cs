/*
 * Keeps one instance that persists across scene loads and polls the Play Games platform for an
 * access token, routing the result to a success or failure handler.
 */
using Assets.Scripts.Utilities;
using GooglePlayGames;
using System;
using UnityEngine;
  
public class PlayGameServicesContoller : MonoBehaviour 
{
	public static PlayGameServicesContoller Instance { get; private set; }

    public static event Action<string> OnAuthSuccesfullOrFailed;

    void Awake()
    {
        // A newer instance wins: the previous instance's GameObject is destroyed and this one
        // takes its place.
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);
    }
	void Start()
	{
    }
	
    public void Login()
    {
    }

    /// <summary>
    /// Waits 0.5 s before each poll and subtracts that from duration. For example, a duration of
    /// 1.2 gives polls at 0.5, 1.0 and 1.5 s before giving up, and a non-empty token ends the loop
    /// early.
    /// </summary>
    System.Collections.IEnumerator WaitingGoogleAuthToken( float duration )
    {
        string key = null;
        float delay = 0.5f;
        bool success = false;
        while( duration > 0 )
        {
            yield return new WaitForSeconds( delay );
            duration -= delay;
            key = PlayGamesPlatform.Instance.GetAccessToken();
            Debug.Log("PlayGamesPlatform.Instance.GetAccessToken() received = " + !string.IsNullOrEmpty(key) + " duration = " + duration);
            if( !string.IsNullOrEmpty( key ) )
            {
                success = true;
                break;
            }
        }
        Debug.Log("GOOGLE IS GOOD = " + success);
        if( success )
            AuthenticationSucceededEvent( key );
        else
            AuthenticationFailedEvent( string.Empty );
    }

    void AuthenticationSucceededEvent( string key )
    {
    }

    void AuthenticationFailedEvent( string obj )
    {
    }

    void Update()
    {
    }
}
