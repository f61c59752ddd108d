/*
 * Unity UI script whose click handler shows an alert popup keyed by the feature-in-development
 * error code.
 */
using UnityEngine;

using Assets.Scripts.AstroLords.Config;

namespace Assets.Scripts.Clean.UI
{
	public class NotImplementedButton: MonoBehaviour
	{
		private void OnClick()
		{
			PopUpController.Instance.showAlertWithMessageKey( AppGlobalConstants.ErrorCodes.FeatureInDevelopment );
		}
	}
}
