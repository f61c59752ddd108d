/*
 * Shows on its UILabel the total of one configured EntityCategory from each EntityContainer
 * update, and clears the label when the data is null.
 */
using UnityEngine;

using AstroLords.UI;
using AstroLords.Domain;
using AstroLords.Base;


namespace AstroLords.UI.Base
{
	public class EntityCategoryObserverBehaviour : BaseDataTypeObserverBehaviour<EntityContainer>
	{
		[SerializeField]
		EntityCategory _category;

		UILabel _label;
		
		/// <summary>
		/// The label is looked up before base.OnEnable, so it exists once the base class starts
		/// observing.
		/// </summary>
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
			// The base handler runs before the null check, so it also runs for null data.
			base.DataHasChanged(key, data);
			if (data == null)
			{
				_label.text = string.Empty;
				return;
			}

			_label.text = data.GetQuantityByCategory(_category).ToString();
        }
    }
}
