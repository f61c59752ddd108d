/*
 * Popup contract that exposes its GameObject and a close callback.
 */
using UnityEngine;
namespace AstroLords.UI
{
	public interface IPopUpHandler
	{
		GameObject gameObject
		{
			get;
		}

		void OnClose();
	}
}
