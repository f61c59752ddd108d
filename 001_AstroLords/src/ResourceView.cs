/*
 * Shows one resource's count on the shown base, optionally as count over capacity, and opens its
 * info popup on click. It observes both resource changes on the shown base and changes of which
 * base is shown. When the shown base changes, it moves its resource observer to the new base.
 */
using UnityEngine;
using AstroLords.Observers;

public class ResourceView : MonoBehaviour, IObserver
{
    [SerializeField]
    UILabel _label;
    [SerializeField]
    UISprite _ico;
    [SerializeField]
    EntityType _resource;
    [SerializeField]
    bool _showCapacity;

    AstroLords.Base.IReadonlyBaseModel _observedBase;

    void OnEnable()
    {
        if (_ico != null)
        {
            _ico.spriteName = AtlasManager.GetEntityPicName(_resource);
        }
        _observedBase = AstroLords.Player.BaseView2.ShownBase; // alows to observe base instead of resource
        _observedBase.AddResourceObserver(this);
        AstroLords.Player.BaseView2.ShownBaseChanges.AddObserver(this);
        UpdateView();
    }

    void OnDisable()
    {
        if (_observedBase != null)
        {
            _observedBase.RemoveResourceObserver(this);
            _observedBase = null;
        }
        AstroLords.Player.BaseView2.ShownBaseChanges.RemoveObserver(this);
    }

    public void UpdateData(IObservable data)
    {
        var observable = data as OneResourceObservable;
        if (observable != null)
        {
            // A notification for another resource type is ignored, while one for EntityType.None
            // refreshes every view.
            if (observable.Type != _resource && observable.Type != EntityType.None)
                return;
        }
        else
        {
            // Any other notification is treated as a change of shown base, so the observer moves
            // from the old base to the current one before the refresh.
            if (_observedBase != null)
            {
                _observedBase.RemoveResourceObserver(this);
                _observedBase = null;
            }

            _observedBase = AstroLords.Player.BaseView2.ShownBase; // alows to observe base instead of resource
            _observedBase.AddResourceObserver(this);
        }

        UpdateView();
    }

    void UpdateView()
    {
        if (_showCapacity)
        {
            EntityCategory category = Entity.EntityTypeToCategory(_resource);
            _label.text = GetResourceAndCapacityText(AstroLords.Player.BaseView2.ShownBase.EntitiesCountOnBase(_resource),
                                                     AstroLords.Player.BaseView2.ShownBase.GetStorageCapacity(category),
                                                     AstroLords.Player.BaseView2.ShownBase.IsOverlimit(category));
        }
        else
        {
            _label.text = AstroLords.Player.BaseView2.ShownBase.EntitiesCountOnBase(_resource).ToResourceString();
        }
    }

    public static string GetResourceAndCapacityText(int count, int capacity, bool overcapacity)
    {
        // Example: count 120, capacity 100 and overcapacity true give "[FF0000]120[-]/100", with
        // both numbers formatted by ToResourceString; the bracket codes colour the count red in
        // the label.
        if (overcapacity)
        {
            return string.Format("[FF0000]{0}[-]/{1}", count.ToResourceString(), capacity.ToResourceString());
        }
        else
        {
            return string.Format("{0}/{1}", count.ToResourceString(), capacity.ToResourceString());
        }
    }

    public void OnClick()
    {
        InfoPopups.Show(this._resource);
    }
}
