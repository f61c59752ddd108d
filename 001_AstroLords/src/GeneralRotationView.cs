/*
 * Logs the lord types a hire-lord view has on its positions and adds handlers that log each left
 * or right rotation; every call adds another pair of handlers.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Net;

public class GeneralRotationView : UnityEngine.MonoBehaviour
{
	public void SetHireLordView(IHireLordViewForRotationView hireLordView)
	{
		List<EntityType> lordsOnPositions = hireLordView.GetLordsOnPositions();
		foreach (EntityType entityType in lordsOnPositions)
		{
			UnityEngine.Debug.Log(entityType.ToString());
		}
		hireLordView.OnRotatedLeft += delegate
		{
			UnityEngine.Debug.Log("rotated left");
		};
		hireLordView.OnRotatedRight += delegate
		{
			UnityEngine.Debug.Log("rotated right");
		};
	}
}
