using System;

using UnityEngine;

// Данный behaviour отображает разную информацию относительно entityType (templateId)
[RequireComponent(typeof(EntityTypeView))]
public class EntityViewObserverBehaviour : DataObserverBehaviour
{
	private EntityTypeView _entityView;

	public override void Init ()
	{
		_entityView = GetComponent<EntityTypeView>();

		base.Init ();
	}

	protected override void DataHasChanged (string key, object data)
	{
		if (null == _entityView)
		{
			// если данный объект не описывает НИЧЕГО, значит его можно не бинить и выходим
			return;
		}
		_entityView.enabled = !(null == data);

		// Data that is not a defined EntityType value leaves the view enabled but not
		// re-initialised.
		if (data == null || !Enum.IsDefined(typeof(EntityType), data))
		{
			return;			
		}		
		
		EntityType entityType = (EntityType) Enum.Parse(typeof(EntityType), data.ToString());
		_entityView.Init(entityType);
	}	
}
