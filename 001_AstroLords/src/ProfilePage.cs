/*
 * Base class for one page of profile items: it counts items added and tells the parent
 * PageBehaviour when the page is full. Init must run first, because it stores the parent and the
 * UITable that AddItem and RepositionContent use.
 */
using AstroLords.Domain.Clans;
using AstroLords.Domain.Fractions;
using AstroLords.Domain.Queues;
using AstroLords.Domain.Quests;
using AstroLords.Domain.Shipyards;
using AstroLords.Domain.Ui;
using AstroLords.Scripts.Services;
using AstroLords.Scripts.Tutorial;
using UnityEngine;

public class ProfilePage : MonoBehaviour
{
    protected int _itemCount = 0;

    [SerializeField]
    protected int _maxItemCount = 12;

    public PageBehaviour _parent;

    private UITable _table;
    /// <summary>
    /// Resets the count, so a page can be reused for a new fill.
    /// </summary>
    public virtual void Init(PageBehaviour parent)
    {
        _parent = parent;
        _itemCount = 0;
        _table = gameObject.GetComponent<UITable>();
    }

    /// <summary>
    /// PageFilled is called only when the count exactly reaches _maxItemCount, which defaults to
    /// 12; for example, the 12th item triggers it and the 13th does not.
    /// </summary>
    public virtual void AddItem(object item)
    {
        if ((++_itemCount) == _maxItemCount)
        {
            _parent.PageFilled();
        }
    }

    public void RepositionContent()
    {
        _table.Reposition();
    }

    public int ItemCount
    {
        get { return _itemCount; }
    }
}
