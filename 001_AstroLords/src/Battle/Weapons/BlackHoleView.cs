/*
 * Black-hole, starbase-portal and quest-destination effects share this view. Each is taken from
 * the battle resource container, initialised through the durable-construction chain with a team
 * colour and particle sizes scaled to its radius, and registered with the construction manager.
 * Static events tell listeners when one is created or destroyed, and, every ten seconds while one
 * runs, that one is active. Quest destination markers are also kept in a static list, which
 * ResetQuestDestinations must create before CreateDestinationMarker adds to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.NewInterface;
using AstroLords.Tutorial;
using UnityEngine;

namespace Battle.Weapons
{
	public class BlackHoleView : DurableConstructionView
	{
		private int _radius;

		private ParticleSystem[] _particles;

		/// <summary>
		/// Prefab start sizes captured in Awake. Rescaling always starts from these, so reusing a
		/// pooled instance does not compound earlier scaling.
		/// </summary>
		private float[] _particlesStartScales;

		public Transform PortalStart;

		public Transform PortalEnd;

		[SerializeField]
		private float _defaultRadius = 300f;

		[SerializeField]
		private EffectColorTweener _colorTweener;

		/// <summary>
		/// Null until ResetQuestDestinations runs. CreateDestinationMarker reads Count and adds to
		/// it.
		/// </summary>
		private static List<BlackHoleView> _questMarkerViews;

		private bool blackHoleIsActive;

		public AppGlobalConstants.UserTeam Team { get; private set; }

		public static event Action OnBlackHoleCreated;

		public static event Action OnBlackHoleDestroyed;

		public static event Action OnBlackHoleActive;

		protected virtual void Awake()
		{
			_particles = base.transform.GetComponentsInChildren<ParticleSystem>();
			_particlesStartScales = new float[_particles.Length];
			int index = 0;
			foreach (ParticleSystem particleSystem in _particles)
			{
				_particlesStartScales[index] = particleSystem.startSize;
				index++;
			}
		}

		protected void InitBlackHole(long id, long parentShellId, Vector3 pos, int radius, long endTime, AppGlobalConstants.UserTeam team)
		{
			Team = team;
			InitDurableConstructionView(id, parentShellId, pos, Vector3.right, endTime);
			// Replaces the orientation set by the base Init: the view faces world +x with world up
			// as its up vector.
			base.transform.LookAt(base.transform.position + new Vector3(1f, 0f, 0f), Vector3.up);
			_radius = radius;
			int index = 0;
			foreach (ParticleSystem particleSystem in _particles)
			{
				// Removes particles still alive from an earlier use before the size changes.
				particleSystem.Clear();
				// Sizes scale linearly with radius over _defaultRadius. With the default of 300, a
				// radius of 150 halves each particle's start size and a radius of 600 doubles it.
				particleSystem.startSize = _particlesStartScales[index] * (float)_radius / _defaultRadius;
				index++;
			}
			if (_colorTweener != null)
			{
				_colorTweener.SetColor(AppGlobalConstants.GetTeamColor(team));
			}
		}

		protected override void UpdateConstruction(long battleTime)
		{
			base.UpdateConstruction(battleTime);
		}

		public static void Create(long id, long parentShellId, Vector3 pos, int radius, long endTime, bool isBlackHoleOrStarbasePortal, AppGlobalConstants.UserTeam team)
		{
			// When the flag is true the black-hole object is used; when it is false a starbase
			// portal is created instead.
			BlackHoleView blackHoleView = ((!isBlackHoleOrStarbasePortal) ? BattleResourceContainer.Instance.CreateStarbasePortalGameObject() : BattleResourceContainer.Instance.GetConstructionBlackHoleGameObject());
			blackHoleView.InitBlackHole(id, parentShellId, pos, radius, endTime, team);
			BattleInstance.Instance.constructionManager.AddConstruction(blackHoleView);
			// Raised after registration. Init, reached through InitBlackHole, has already raised
			// the same event.
			if (BlackHoleView.OnBlackHoleCreated != null)
			{
				BlackHoleView.OnBlackHoleCreated();
			}
		}

		public static IEnumerable<BlackHoleView> QuestMarkers => _questMarkerViews;

		public static void ResetQuestDestinations()
		{
			_questMarkerViews = new List<BlackHoleView>();
		}

		public static void CreateDestinationMarker(Vector3 pos, AppGlobalConstants.UserTeam team)
		{
			int questPortalRadius = ConfigGeneralVisualization.Instance.QuestPortalRadius;
			BlackHoleView blackHoleView = BattleResourceContainer.Instance.CreateDestinationMarker();
			// A negative client id, no parent shell (-1) and an end time of long.MaxValue. Battle
			// time can never exceed that end time, so the durable update never expires a marker.
			blackHoleView.InitBlackHole(GetNextIdOnClient(), -1L, pos, questPortalRadius, long.MaxValue, team);
			BattleInstance.Instance.constructionManager.AddConstruction(blackHoleView);
			Color teamColor = AppGlobalConstants.GetTeamColor(team);
			blackHoleView.SetColor(teamColor);
			TutorialShipArrowShowableControl arrowControl = blackHoleView.GetComponentInChildren<TutorialShipArrowShowableControl>();
			// Names follow the list index at the time of creation, so the first marker after a
			// reset is QUEST_PORTAL_0 and the next is QUEST_PORTAL_1.
			arrowControl.SetShowableName("QUEST_PORTAL_" + _questMarkerViews.Count);
			_questMarkerViews.Add(blackHoleView);
		}

		protected override void Init(long id, long parentShellId, Vector3 pos, Vector3 dir)
		{
			base.Init(id, parentShellId, pos, dir);
			if (BlackHoleView.OnBlackHoleCreated != null)
			{
				BlackHoleView.OnBlackHoleCreated();
			}
			blackHoleIsActive = true;
			// Starts the loop that raises OnBlackHoleActive for as long as blackHoleIsActive stays
			// true.
			StartCoroutine(onCoroutine());
		}

		private void SetColor(Color color)
		{
			// Looks up the tweener on this object itself, separately from the serialized
			// _colorTweener field. It only logs an error when that tweener is missing.
			EffectColorTweener colorTweener = GetComponent<EffectColorTweener>();
			if (colorTweener == null)
			{
				Debug.LogError(base.gameObject.name + " can't perform SetColor");
			}
			else
			{
				colorTweener.SetColor(color);
			}
		}

		private IEnumerator onCoroutine()
		{
			// Raises the event at once, then again every 10 seconds. The loop exits at its next
			// wake-up after Destroy clears the flag.
			while (blackHoleIsActive)
			{
				if (BlackHoleView.OnBlackHoleActive != null)
				{
					BlackHoleView.OnBlackHoleActive();
				}
				yield return new WaitForSeconds(10f);
			}
		}

		public override void Destroy()
		{
			blackHoleIsActive = false;
			StopCoroutine("onCoroutine");
			base.Destroy();
			// Raised on every Destroy call, including calls after the base has already marked the
			// view destroyed.
			if (BlackHoleView.OnBlackHoleDestroyed != null)
			{
				BlackHoleView.OnBlackHoleDestroyed();
			}
		}
	}
}
