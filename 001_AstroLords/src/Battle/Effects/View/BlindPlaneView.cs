/*
 * Fades a blindness plane in or out over 1500 client ticks. The static StartShowing and
 * StartHiding record a transition on the instance stored in Awake, and Update turns the elapsed
 * time into a brightness passed to the material's _Brightness.
 */
namespace Battle.Effects.View
{
	using Assets.Scripts.AstroLords.Config;

	using UnityEngine;

	public class BlindPlaneView : MonoBehaviour
	{
		#region    Constants

		public const long TransitionDuration = 1500;
		#endregion

		#region Static Fields

		private static BlindPlaneView _instance;

		#endregion

		#region   Fields

		private Renderer _blindPlaneRenderer;

		[SerializeField]
		private float _brightnessScale = 1f;

		private bool _transitionExists;

		private bool _transitionIsShowing;

		private long _transitionStartTime;

		#endregion

		#region Methods

		private void Awake()
		{
			_instance = this;
			this._blindPlaneRenderer = this.GetComponent<Renderer>();
			SetVisibility(0);
		}

		/// <summary>
		/// Requires an instance that has run Awake; the renderer is enabled at once so the fade-in
		/// can be seen.
		/// </summary>
		public static void StartShowing()
		{
			_instance._transitionExists = true;
			_instance._transitionIsShowing = true;
			_instance._transitionStartTime = AppGlobalVariables.ClientTick;
			_instance._blindPlaneRenderer.enabled = true;
		}

		public static void StartHiding()
		{
			_instance._transitionExists = true;
			_instance._transitionIsShowing = false;
			_instance._transitionStartTime = AppGlobalVariables.ClientTick;
		}

		private void Update()
		{
			if (!_transitionExists)
			{
				return;
			}

			// 750 ticks after the start gives 0.5, so the brightness is half the scale whether
			// showing or hiding.
			float transitionPercentage = (AppGlobalVariables.ClientTick - _transitionStartTime) / (float)TransitionDuration;
			if (transitionPercentage >= 1)
			{
				_transitionExists = false;

				// Only a finished hide turns the renderer off; a finished show leaves it on at
				// full brightness.
				if (!_transitionIsShowing)
				{
					this._blindPlaneRenderer.enabled = false;
				}
			}

			float visibility = _transitionIsShowing ? transitionPercentage : (1 - transitionPercentage);
			SetVisibility(visibility);
		}

		private void SetVisibility(float visibility)
		{
			this.renderer.material.SetFloat("_Brightness", visibility * _brightnessScale);
		}

		#endregion
	}
}
