/*
 * Enlarges the object by scaleTo while the pointer hovers over it. Ending the hover or pressing
 * restores the scale recorded in Start.
 */
using UnityEngine;

public class HoverScaler : MonoBehaviour
{

    Vector3 startScale;
    public float scaleTo=1.3f;
	// Use this for initialization
	void Start ()
	{
        startScale = transform.localScale;
	}

    void OnHover(bool isOver)
    {
        if(isOver)
        {
            // This multiplies the current scale, so two hover-on events in a row compound it: 1.3,
            // then 1.69.
            transform.localScale *= scaleTo;
        }
        else
        {
            transform.localScale = startScale;
        }
    }

    void OnPress(bool isDown) {
        transform.localScale = startScale;
    }
}
