/*
 * Slides between a set of child transforms placed over a background sprite. ShowContentInstantly
 * must run first: it parks every content at the background's position and activates only the
 * chosen one. ShowContent then sets up a slide, and Update moves the old content out and the new
 * one in over _animationDuration seconds. When the slide ends, Update calls ShowContentInstantly
 * with the new index.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Domain;
using UnityEngine;

public class ContentSlider : MonoBehaviour
{
    [SerializeField]
    [UsedImplicitly]
    private List<Transform> _contents;

    [SerializeField]
    [UsedImplicitly]
    private UISprite _back;

    [SerializeField]
    [UsedImplicitly]
    private float _animationDuration = 0.5f;

    /// <summary>
    /// Index of the content in place; it stays -1 until ShowContentInstantly runs, and ShowContent
    /// asserts against that.
    /// </summary>
    private int _shownInd = -1;
    private int _nextShownContentInd;
    private float _animationElapsedTime = -1;
    private Vector3 _prevContentStartPos;
    private Vector3 _prevContentEndPos;
    private Vector3 _nextContentStartPos;
    private Vector3 _nextContentEndPos;

    public int ShownInd
    {
        get
        {
            // During a slide this reports the target index.
            if (_nextShownContentInd == -1)
            {
                return _shownInd;
            }
            else
            {
                return _nextShownContentInd;
            }
        }
    }

    public bool InTransition
    {
        get
        {
            return _nextShownContentInd != -1;
        }
    }

    public void ShowContentInstantly(int ind)
    {
        for (int i = 0; i < _contents.Count; ++i)
        {
            _contents[i].localPosition = _back.transform.localPosition;
            _contents[i].gameObject.SetActive(ind == i);
        }

        _shownInd = ind;
        _nextShownContentInd = -1;
        _animationElapsedTime = -1;
    }

    public void ShowContent(int ind, bool moveLeft)
    {
        AppUtils.Assert(_shownInd != -1, "Content slider should show some content instantly before starting animation. Use ShowContentInstantly first");
        
        _prevContentStartPos = _back.transform.localPosition;
        _nextContentEndPos = _back.transform.localPosition;
        // Off-screen positions lie one background x-scale to either side: moving left sends the
        // old content left and brings the new one in from the right, and the reverse otherwise.
        var leftPos = _back.transform.localPosition - new Vector3(_back.transform.localScale.x, 0, 0);
        var rightPos = _back.transform.localPosition + new Vector3(_back.transform.localScale.x, 0, 0);
        if (moveLeft)
        {
            _prevContentEndPos = leftPos;
            _nextContentStartPos = rightPos;
        }
        else
        {
            _prevContentEndPos = rightPos;
            _nextContentStartPos = leftPos;
        }

        _animationElapsedTime = 0f;
        _nextShownContentInd = ind;
        // Calling Update now puts both contents on their slide paths before the new one is
        // activated, so it never shows for a frame at the centre where ShowContentInstantly parked
        // it.
        Update();
        if (_nextShownContentInd >= 0 && _nextShownContentInd < _contents.Count && _contents[_nextShownContentInd] != null)
        {
            _contents[_nextShownContentInd].gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        if (_animationElapsedTime < 0)
        {
            return;
        }

        _animationElapsedTime += Time.deltaTime;
        // Past the duration, the slide ends through ShowContentInstantly, which makes the new
        // index current and hides the old content.
        if (_animationElapsedTime > _animationDuration)
        {
            ShowContentInstantly(_nextShownContentInd);
            _animationElapsedTime = -1;
            _nextShownContentInd = -1;
        }
        else
        {
            // Example: with the default 0.5 s and 0.2 s elapsed, phase is 0.4, so each content
            // sits 40% of the way from its start to its end position.
            var phase = _animationElapsedTime / _animationDuration;
            _contents[_shownInd].localPosition = Vector3.Lerp(_prevContentStartPos, _prevContentEndPos, phase);
            _contents[_nextShownContentInd].localPosition = Vector3.Lerp(_nextContentStartPos, _nextContentEndPos, phase);
        }
    }
}
