using UnityEngine;

namespace Battle.Effects.View
{
	/// <summary>
	/// Blinds the player's screen with the battle's BlindPlaneView: Enable and Disable turn the
	/// plane's object on and off, StartShowing and StartHiding fade it in and out. Without a plane
	/// in the scene nothing is shown.
	/// </summary>
	public static class BlindnessUtil
	{
		private static BlindPlaneView _plane;
		private static bool _enabled;

		public static void EnableBlindness()
		{
			if (_plane == null)
			{
				_plane = Object.FindObjectOfType(typeof(BlindPlaneView)) as BlindPlaneView;
			}
			_enabled = true;
			if (_plane != null)
			{
				_plane.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The plane stays on until a fade out started just before has finished.
		/// </summary>
		public static void DisableBlindness()
		{
			_enabled = false;
			MonoBehaviourInstance.ExecuteAfterDelay(BlindPlaneView.TransitionDuration / 1000f, delegate
			{
				if (!_enabled && _plane != null)
				{
					_plane.gameObject.SetActive(false);
				}
			});
		}

		public static void StartShowing()
		{
			if (_plane != null)
			{
				BlindPlaneView.StartShowing();
			}
		}

		public static void StartHiding()
		{
			if (_plane != null)
			{
				BlindPlaneView.StartHiding();
			}
		}
	}
}
