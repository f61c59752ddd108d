/*
 * Fades the dimming sprite in to about 0.5 alpha whenever it is enabled. Hide fades it out and
 * deactivates it. Hide is an IEnumerator, so callers must run it with StartCoroutine.
 */
using UnityEngine;
using System.Collections;

public class DarkerControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnEnable()
    {
        var darker = gameObject.GetComponent<UISlicedSprite>();
        darker.alpha = 0f;
        StartCoroutine("Show");
    }

    IEnumerator Show()
    {
        var _darker = gameObject.GetComponent<UISlicedSprite>();
        while (_darker.alpha < 0.5)
        {
            _darker.alpha += 0.04f;
            // Alpha steps by 0.04 about once a frame, so reaching 0.5 from 0 takes 13 steps (0.48
            // is still below, 0.52 stops).
            yield return new WaitForSeconds(0.001f);
        }
    }

    public IEnumerator Hide()
    {
        var _darker = gameObject.GetComponent<UISlicedSprite>();
        // Fading stops once alpha is at or below 0.1, not at 0, and then the object is
        // deactivated.
        while (_darker.alpha > 0.1)
        {
            _darker.alpha -= 0.04f;
            yield return new WaitForSeconds(0.001f);
        }
        gameObject.SetActive(false);
    }
}
