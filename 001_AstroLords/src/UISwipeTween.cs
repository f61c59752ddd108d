/*
 * On each drag, plays every listed tweener forward or backward according to the horizontal
 * direction, once that movement exceeds minSwipeLenght.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISwipeTween : MonoBehaviour
{
    [SerializeField]
    List<UITweener> tweeners;
    bool forward;

    [SerializeField]
    float minSwipeLenght = 20;

	// Use this for initialization
	void Start ()
    {
	
	}
	


    void OnDrag(Vector2 delta)
    {
        // A drag with zero horizontal movement keeps the previous direction.
        if (delta.x > 0)
            forward = true;
        if (delta.x < 0)
            forward = false;

        if (Mathf.Abs(delta.x) > minSwipeLenght)
        {
            foreach (UITweener tweener in tweeners)
            {
                tweener.gameObject.SetActive(true);
                tweener.Play(forward);
            }
        }
    }
}
