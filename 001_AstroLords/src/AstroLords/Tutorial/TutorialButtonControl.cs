/*
 * Tutorial button that reports its clicks to the shared controls model, but only while it is
 * visible.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
	public class TutorialButtonControl : TutorialControl
	{	
		public override void OnClick()
		{
			if (!IsVisible)
			{
				return;
			}
			TutorialControlsModel.Instance.OnControlPressed(this);
		}
	}
	
}
