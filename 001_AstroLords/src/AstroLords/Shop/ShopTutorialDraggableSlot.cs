/*
 * An empty MonoBehaviour that only marks its object as an ITutorialDraggableItem.
 */
using UnityEngine;
using AstroLords.Tutorial;

namespace AstroLords.Shop
{
	public class ShopTutorialDraggableSlot : MonoBehaviour, ITutorialDraggableItem
	{

	}
}
