/*
 * Shows either a category total or a single type count from each EntityContainer update, as
 * _isCategory selects. The number is replaced with "???" whenever the current UI strategy hides
 * resources.
 */
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;


namespace AstroLords.UI.Base
{
    public class RobbedResourceObserverBehaviour : BaseDataTypeObserverBehaviour<EntityContainer>
    {
        [SerializeField]
        EntityType _type;
        [SerializeField]
        EntityCategory _category;
        [SerializeField]
        bool _isCategory;

        UILabel _label;
		
		public override void OnEnable()
        {
            _label = GetComponent<UILabel>();
			base.OnEnable();
		}

		public override void Dealloc()
		{
			_label = null;
			base.Dealloc();
		}

	    protected override void DataHasChanged(string key, EntityContainer data)
		{
            // Ignores updates that arrive while no label is held, that is before OnEnable or after
            // Dealloc.
            if (_label == null)
                return;

			if (data == null)
			{
				_label.text = string.Empty;
				return;
			}

            if (_isCategory)
            {
                _label.text = data.GetQuantityByCategory(_category).ToString();
            }
            else
            {
                _label.text = data.GetQuantityInEntityType(_type).ToString();
            }

		    // The masking check comes after the real number is set, so it overrides it. The base
		    // handler still runs for non-null data.
		    if (!AppGlobalVariables.getUIStrategy.ShowResources)
		    {
                _label.text = "???";
		    }

			base.DataHasChanged(key, data);
        }
    }
}
