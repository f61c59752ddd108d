/*
 * Loops forever from Start, running the first text crawl and then the second, one after the other.
 * Each crawl fills its holder sprite, scrolls the text upward, hides the text, drains the holder
 * and puts the text back where it began.
 */
using UnityEngine;
using System.Collections;

public class NoiseAnimation : MonoBehaviour {

    public GameObject runningText1;
    public GameObject textHolder1;
    public GameObject runningText2;
    public GameObject textHolder2;

    public float holderSpeed;
    public float textRange;
    public float textSpeed;

    // Use this for initialization
	void Start () {
        StartCoroutine(Animate());
	}

    IEnumerator Animate()
    {
        while (true)
        {
            yield return StartCoroutine(RunText(runningText1, textHolder1, textSpeed));
            yield return StartCoroutine(RunText(runningText2, textHolder2, textSpeed));
        }
    }

    IEnumerator RunText(GameObject text, GameObject textHolder, float speed)
    {
        float range = 0;
        textHolder.SetActive(true);
        Vector3 prevPos = text.transform.localPosition;

        textHolder.GetComponent<UIFilledSprite>().fillAmount = 0f;
        // holderSpeed must be positive, or this loop never ends and the animation stalls.
        while (textHolder.GetComponent<UIFilledSprite>().fillAmount < 1)
        {
            textHolder.GetComponent<UIFilledSprite>().fillAmount += holderSpeed * Time.deltaTime;
            yield return null;
        }

        text.SetActive(true);
        // range grows by textSpeed each frame regardless of time, so the crawl lasts
        // floor(textRange / textSpeed) + 1 frames. Example: textRange 20 and textSpeed 2 give 11
        // frames. The per-frame movement is textSpeed × deltaTime.
        while (range <= textRange)
        {
            text.transform.Translate(Vector3.up * textSpeed * Time.deltaTime);
            range += textSpeed;
            yield return null;
        }
        text.SetActive(false);

        while (textHolder.GetComponent<UIFilledSprite>().fillAmount > 0)
        {
            textHolder.GetComponent<UIFilledSprite>().fillAmount -= holderSpeed * Time.deltaTime;
            yield return null;
        }

        // Restoring the position lets the next pass of the loop start the text from the same spot.
        text.transform.localPosition = prevPos;
    }
}
