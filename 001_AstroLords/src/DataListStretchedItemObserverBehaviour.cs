/*
 * A list item whose data comes only from its parent. After each change, it stretches the
 * configured sprites to the measured size of the whole list. The stretch runs once straight away
 * and again 0.3 s later through a coroutine on GameController. Init records each sprite's starting
 * scale, so a transform listed twice makes Dictionary.Add throw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DataListStretchedItemObserverBehaviour : DataListItemObserverBehaviour
{
    [SerializeField]
    Transform[] _stretchedSprites;
    [SerializeField]
    float _minHeight;
    [SerializeField]
    float _bottomOffset = 20;
    Dictionary<Transform, Vector3> _stretchedOriginalScales = new Dictionary<Transform, Vector3>();

    public override void Init()
    {
        base.Init();
        foreach (Transform t in _stretchedSprites)
        {
            _stretchedOriginalScales.Add(t, t.localScale);
        }
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);
        GameController.Instance.StartCoroutine(DelayingAndUpdateStretchedPos());
        updateStretchedSprites();
    }

    void updateStretchedSprites()
    {
        foreach (Transform t in _stretchedSprites)
        {
            if (t != null)
            {
                // The recorded scales are restored before measuring, so an earlier stretch does
                // not add to bounds that include these sprites.
                t.localScale = _stretchedOriginalScales[t];
            }
        }

        if (transform == null)
            return;

        Bounds bounds = NGUIUtils.CalculateRelativeWidgetBounds(transform);
        Vector2 widgetSize = new Vector2(bounds.size.x, bounds.size.y);

        widgetSize.y += _bottomOffset;
        // Example: bounds of 200×150 with a bottom offset of 20 give 170, and a _minHeight of 300
        // raises that to 300. The Vector2 becomes a scale with z = 0.
        widgetSize.y = Math.Max(_minHeight, widgetSize.y);

        foreach (Transform t in _stretchedSprites)
        {
            if (t != null)
            {
                t.localScale = widgetSize;
            }
        }
    }

    IEnumerator DelayingAndUpdateStretchedPos()
    {
        // The scene is noted before the wait, so a scene change during the 0.3 s skips the delayed
        // pass.
        string sceneName = Scene.CurrentSceneName;
        yield return new WaitForSeconds(0.3f);
        if (sceneName != Scene.CurrentSceneName)
            yield break;
        updateStretchedSprites();
    }
}
