/*
 * Shows a trade station entity and scales a child transform uniformly in proportion to the
 * station's radius.
 */
using UnityEngine;
using System;


namespace AstroLords.OortCloud
{
	public class OortTradeStationLodView : OortEntityLodView
	{
		[SerializeField]
		private Transform _scaleParent;

		public override void Show(OortEntityModel model, Action onPressed)
		{
			base.Show(model, onPressed);
			OortTradeStationModel t = model as OortTradeStationModel;
			float scale = 1f;
			// Models that are not stations keep scale 1.
			if (t!=null)
			{
				scale = t.Radius * 0.0016206962f;
			}
			_scaleParent.localScale = Vector3.one * scale;
		}
	}
}
