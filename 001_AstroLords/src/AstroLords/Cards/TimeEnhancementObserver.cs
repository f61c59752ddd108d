/*
 * Keeps a card view in step with a durable enhancement card. Each data change stores the card. For
 * officer or improve enhancements, it turns every child sprite white or grey when the in-use state
 * flips, then refreshes the remaining-time label. While the view is marked active, Update rewrites
 * that label every frame. The card is stored before the type filter, so other card types also get
 * frame updates while the flag is true.
 */
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Cards;
using AstroLords.Base.Buildings;


namespace AstroLords.Cards
{
	public class TimeEnhancementObserver : BaseDataTypeObserverBehaviour<DurableCardModel>
	{
		private DurableCardModel _enhancement;
		[SerializeField] private UILabel _remainingDuration;
		/// <summary>
		/// Starts true, so a first card that is already in use leaves the sprites untouched, and
		/// only a card that is not in use triggers the grey pass.
		/// </summary>
		private bool _isActive = true;
		
		protected override void DataHasChanged(string key, DurableCardModel data)
		{
			_enhancement = data;
			base.DataHasChanged(key, data);

			if(data == null || (data.EnhancementCardType != EntityType.Officer && data.EnhancementCardType != EntityType.Improve))
				return;

			bool isInUse = data.IsInUse;
			// Sprites need no change when the in-use state has not changed.
			if(isInUse == _isActive)
			{
				UpdateRemainingDuration();
				return;
			}
			if(isInUse)
				enable();
			else
				disable();
			UpdateRemainingDuration();
		}

		private void enable()
		{
			_isActive = true;
			UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
			foreach(var sprite in sprites)
			{
				sprite.color = Color.white;
			}
		}

		private void disable()
		{
			_isActive = false;
			UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
			foreach(var sprite in sprites)
			{
				sprite.color = Color.gray;
			}
		}

		void Update()
		{
			if(!_isActive)
				return;
			UpdateRemainingDuration();
		}

		void UpdateRemainingDuration()
		{
			if(_remainingDuration == null ||
			   _enhancement == null)
				return;
			_remainingDuration.text = _enhancement.GetFormatedDelayTime;
		}
		
	}
}
