/*
 * Plays the intro of the current ship's weapon panel whenever it is enabled. OnEnable hides the
 * background, every filled slot and every first-slot marker for indices 0 to 12, then starts
 * Animate. Animate runs color tweens and scales the background up from zero. When that scale
 * finishes, iTween calls ShowSlots, which pops in each filled slot in turn. Alongside, the second
 * text crawl runs, and only after it ends does the first one start. Nothing happens when there is
 * no current ship.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class CurrShipGuiAnim : MonoBehaviour {
    public GameObject background;
    public GameObject mainBackground;
    public GameObject weaponGrid;
    public GameObject noiseParent;
    public GameObject runningText1;
    public GameObject textHolder1;
    public GameObject runningText2;
    public GameObject textHolder2;
    public GameObject[] noises;

    public ParticleSystem noise;

    public float holderSpeed;
    public float textRange;

    public List<GameObject> slots;
    public List<GameObject> firstSlots;
	
	// Update is called once per frame
	void Update () {
	}

    void OnEnable()
    {
        if (Battle.BattleInstance.CurrentShip == null)
            return;
        background.SetActive(false);

        // Exactly 13 slot indices are handled; an index is skipped when either list is shorter
        // than that.
        for (int i = 0; i < 13; i++)
        {
            if (slots.Count <= i || firstSlots.Count <= i)
                continue;
            // Only filled slots are hidden so ShowSlots can pop them in. Empty slots keep whatever
            // state they had.
            if (!Battle.BattleInstance.CurrentShip.WeaponManager.IsEmptySlot(i))
                slots[i].SetActive(false);

            if (firstSlots[i] != null)
                firstSlots[i].SetActive(false);
        }

        StartCoroutine("Animate");
    }

    IEnumerator Animate()
    {
        // A zero-second wait still yields, so the rest of the animation starts on a later frame.
        yield return new WaitForSeconds(0.0f);
        weaponGrid.GetComponent<TweenColor>().Play(false);
        background.SetActive(true);
       
        mainBackground.GetComponent<TweenColor>().Play(false);
        weaponGrid.GetComponent<TweenColor>().Play(true); 
        // iTween calls "ShowSlots" by name on this gameObject once the 0.5 s scale completes.
        iTween.ScaleFrom(background, iTween.Hash("time", 0.5, "scale", Vector3.zero, "oncompletetarget", gameObject, "oncomplete",
                "ShowSlots"));
        noise.particleSystem.Play();
        // This waits for the second crawl to finish before reversing the main background tween.
        // The first crawl is started without waiting.
        yield return StartCoroutine(RunText(runningText2, textHolder2, 1f));
        mainBackground.GetComponent<TweenColor>().Play(true);
        StartCoroutine(RunText(runningText1, textHolder1, 1f));
    }

    IEnumerator ShowSlots()
    {
        int i = 0;
        // i walks firstSlots and slots in parallel, so slots needs at least as many entries as
        // firstSlots. Each slot takes 0.11 s: the marker pops in, after 0.055 s the real slot
        // scales in over 0.2 s, and after another 0.055 s the marker hides. Thirteen slots take
        // about 1.43 s.
        foreach (var item in firstSlots)
        {
            var slotIsEmpty = Battle.BattleInstance.CurrentShip.WeaponManager.IsEmptySlot(i);
            if (!slotIsEmpty && item != null)
            {
                item.SetActive(true);
                iTween.ScaleFrom(item, iTween.Hash("time", 0.1, "scale", Vector3.zero));
            }
            yield return new WaitForSeconds(0.055f);
            if (!slotIsEmpty)
            {
                slots[i].SetActive(true);
                iTween.ScaleFrom(slots[i], iTween.Hash("time", 0.2, "scale", Vector3.zero));
            }
            yield return new WaitForSeconds(0.055f);
            if (item != null)
                item.SetActive(false);
            i++;
        }
    }

    IEnumerator Blink(GameObject go, int blinkCount)
    {
        int i = 0;
        while (i < blinkCount)
        {
            go.SetActive(true);
            UnityEngine.Random.seed = i;
            yield return new WaitForSeconds(UnityEngine.Random.value/3);
            go.SetActive(false);
            yield return new WaitForSeconds(UnityEngine.Random.value/3);
            i++;
        }
        go.SetActive(false);
    }

    /// <summary>
    /// Fills the holder sprite at holderSpeed per second, so holderSpeed must be positive or the
    /// first loop never ends. The text then scrolls up, hides, the holder drains, and the text
    /// returns to its starting position.
    /// </summary>
    IEnumerator RunText(GameObject text, GameObject textHolder, float speed)
    {
        float range = 0;
        textHolder.SetActive(true);
        Vector3 prevPos = text.transform.localPosition;

        textHolder.GetComponent<UIFilledSprite>().fillAmount = 0f;
        while (textHolder.GetComponent<UIFilledSprite>().fillAmount < 1)
        {
            textHolder.GetComponent<UIFilledSprite>().fillAmount += holderSpeed * Time.deltaTime;
            yield return null;
        }

        text.SetActive(true);
        // range grows by speed once per frame, not by time, so speed 1 gives 21 frames (range 0 to
        // 20). At 60 fps the text moves about 21 × 1/60 ≈ 0.35 units.
        while (range <= 20)
        {
            text.transform.Translate(Vector3.up * speed * Time.deltaTime);
            range += speed;
            yield return null;
        }
        text.SetActive(false);

        while (textHolder.GetComponent<UIFilledSprite>().fillAmount > 0)
        {
            textHolder.GetComponent<UIFilledSprite>().fillAmount -= holderSpeed * Time.deltaTime;
            yield return null;
        }

        text.transform.localPosition = prevPos;
    }
}
