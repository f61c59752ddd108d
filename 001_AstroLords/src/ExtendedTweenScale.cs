/*
 * Scales an object between two vectors as an NGUI tween and holds back child observers until the
 * tween ends. OnEnable disables each direct child's BaseObserverBehaviour that is not yet inited.
 * The first OnUpdate then resets the scale to one, re-activates the children and refreshes their
 * panels before it interpolates. When updateTable is set, each step flags the nearest
 * ExtendedUITable above for repositioning, and on the finishing step the disabled observers are
 * re-enabled after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExtendedTweenScale : UITweener {
    public bool updateTable;
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    private bool _isNeedUpdateLayout;

    private Transform mTrans;
    private ExtendedUITable mTable;

    public Transform cachedTransform { 
            get {
                if (mTrans == null)
                    mTrans = transform;
                return mTrans;
            }
        }
    public Vector3 scale { get { return cachedTransform.localScale; } set { cachedTransform.localScale = value; } }

    protected override void OnEnable() {
        // Consumed by the first OnUpdate after enabling, so the layout refresh runs once per
        // enable.
        _isNeedUpdateLayout = true;
        base.OnEnable();
        foreach (Transform child in transform)
        {
            BaseObserverBehaviour observer = child.GetComponent<BaseObserverBehaviour>();
            if (null == observer || observer.isInited)
                continue;
            observer.enabled = false;
        }
    }

    private void updateLayoutIfNeeded() {
        if (!_isNeedUpdateLayout)
            return;
        
        _isNeedUpdateLayout = false;
        GameObjectUtils.setScale(gameObject, Vector3.one);

        UIPanel panel = null;
        foreach (Transform child in transform)
        {
            // Deactivating and then reactivating each child makes its components run their disable
            // and enable handlers again, now at scale one.
            child.gameObject.SetActive(false);
            child.gameObject.SetActive(true);      
            panel = child.GetComponent<UIPanel>();
            if (null == panel)
                continue;
            panel.UpdateDrawcalls();
            panel.Refresh();

        }       
    }
    
	protected override void OnUpdate (float factor, bool isFinished) 
	{
        updateLayoutIfNeeded();
        // Linear blend: from (0,0,0) to (1,1,1) at factor 0.25 gives 0.25 on each axis.
        cachedTransform.localScale = (from * (1f - factor)) + (to * factor);

        if (updateTable)
        {
            if (mTable == null)
            {
                mTable = NGUITools.FindInParents<ExtendedUITable>(gameObject);
                if (mTable == null)
                {
                    // With no table found, updateTable is turned off for later steps, and this
                    // step returns before the observer re-enable below.
                    updateTable = false;
                    return;
                }
            }

            mTable.repositionNow = true;
        }

        if (!isFinished)
            return;

        foreach (Transform child in transform)
        {
            BaseObserverBehaviour observer = child.GetComponent<BaseObserverBehaviour>();
            if (null == observer || observer.enabled)
                continue;
            StartCoroutine(enableObserver(observer));
        }
	}
    private IEnumerator enableObserver(BaseObserverBehaviour observer)
    {
        // The break ends the loop after one pass, so an observer gets at most one 0.1 s wait and
        // one enable; an observer that is already enabled is left untouched.
        while (!observer.enabled)
        {
            yield return new WaitForSeconds(0.1f);
            if (null != observer)
                observer.enabled = true;

            break;
        }
        yield break;
    }
	static public TweenScale Begin (GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        return comp;
	}
}
