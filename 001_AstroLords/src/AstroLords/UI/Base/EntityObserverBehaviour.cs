/*
 * Shows on its UILabel the count of one configured EntityType from each EntityContainer update,
 * and clears the label for null data.
 */
using UnityEngine;

using AstroLords.UI;
using AstroLords.Domain;


namespace AstroLords.UI.Base
{
	public class EntityObserverBehaviour : BaseDataTypeObserverBehaviour<EntityContainer>
	{
		[SerializeField]
		EntityType _type;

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
			if (data == null)
			{
				_label.text = string.Empty;
				return;
			}

			_label.text = data.GetQuantityInEntityType(_type).ToString();

			// Reached only for non-null data; a null update returns before the base handler runs.
			base.DataHasChanged(key, data);
		}
    }
}
