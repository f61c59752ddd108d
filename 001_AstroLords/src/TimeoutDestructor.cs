/*
 * Destroys its GameObject a set number of seconds after Start. SetLifeDuration takes effect only
 * if called before Start runs.
 */
using System.Collections;
using UnityEngine;

public class TimeoutDestructor : MonoBehaviour
{
    [SerializeField] private float _timeToLive = 5;

    public void SetLifeDuration(float duration)
    {
        _timeToLive = duration;
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(_timeToLive);
        Destroy(gameObject);
    }
}
