/*
 * Removes the shell 5.5 seconds after Start, and each frame may schedule an explosion that takes
 * one pooled item from Pool and places it beside the shell.
 */
using System;
using UnityEngine;

public class ShellDestroy : MonoBehaviour
{
    private float ownTime = 0;
    [SerializeField]
    private Transform Explosion;
    private float timeToDestroy = 5;
    private Boolean cantBoom = false;
    private int maxRange = 6;

	// Use this for initialization
	void Start () { 
		Invoke("DestroyNow", (timeToDestroy+(timeToDestroy/10)));
	}
	
	// Update is called once per frame
	void Update () {
        // timeToDestroy plus or minus a tenth: 4.5 to 5.5 seconds with the default of 5.
        float timeRange = UnityEngine.Random.Range(timeToDestroy - (timeToDestroy / 10), timeToDestroy + (timeToDestroy / 10));
        // The integer Range excludes maxRange, so 2 comes up one frame in six on average.
        int rnd = UnityEngine.Random.Range(0, maxRange);
        if (rnd == 2)
        {
            Invoke("IsBoom", timeRange);
        }
	}

    private void DestroyNow()
    {
        Destroy(gameObject);
    }

    private void IsBoom()
    {
        // cantBoom lets only the first IsBoom call pop an explosion; later scheduled calls do
        // nothing.
        var explosionPoolItem = cantBoom ? null : Pool.Instance.Pop(Explosion.GetComponent<TimeoutPoolItemDestructor>());
        if(null!=explosionPoolItem)
            explosionPoolItem.transform.parent = transform.parent;
        cantBoom = true;
    }

}
