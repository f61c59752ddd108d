using UnityEngine;
using System;

public class AutoClose : MonoBehaviour {

    public static event Action CloseAllertEvent;
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    void OnEnable()
    {
    }

    /// <summary>
    /// Every subscriber is notified before the object destroys itself.
    /// </summary>
    void OnClick(){
        if (CloseAllertEvent == null)
        {
            Debug.LogWarning("No handler for autoclose");
        }
        else 
        {
            CloseAllertEvent();
        }

        Destroy(this.gameObject);
    }
}
