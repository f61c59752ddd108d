using System;
using AstroLords.Base;
using Base.GUI;
using AstroLords.Player;
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Drag and Drop Surface")]
public class DragDropSurface : MonoBehaviour
{
	/// <summary>
	/// Обработчик события OnDrop (весь родитель)
	/// </summary>
	public event Action<GameObject> onDrop;

	public bool rotatePlacedObject = false;

	void OnDrop (GameObject go)
	{
		if(onDrop != null)
			onDrop(go);
		
		//Если перетаскиваем элемент из активной постройке в конструктор, в таком
		//стучае поменяем местами их очередности
		if (gameObject.GetComponent<BuildingInConstructionPanel>() != null && gameObject.GetComponent<BuildingInConstructionPanel>().Building != null)
		{
			// Read without a null check, so the dragged object must carry
			// BuildingInConstructionPanel with a Building.
			var draggedBuilding =
				go.GetComponent<BuildingInConstructionPanel>();
			
			var currentBuilding =
				gameObject.GetComponent<BuildingInConstructionPanel>();


			// A building not found in the queue leaves its index at 0, so the swap then uses the
			// first slot.
			int fromId = 0;
			int toId = 0;

			for (int i = 0; i < BaseView2.ShownBase.ConstructionLine.BuildingsInQueueCount; i++)
			{
				var id = BaseView2.ShownBase.ConstructionLine.GetBuildingInQueue(i);
				if (id == currentBuilding.Building.Id)
				{
					fromId = i;
				}
				else if (id == draggedBuilding.Building.Id)
				{
					toId = i;
				}
			}
			
			// swap building positions in construction line
			ConstructionLineController.SendSwapItemsInQueue(fromId, toId, BaseView2.ShownBaseId, BaseView2.ShownPlayer.Id, null);
		}
	}
}
