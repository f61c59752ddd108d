/*
 * Draws a ray from a fixed origin that sweeps from a start angle to an end angle between startTime
 * and endTime, and clips it at the nearest blocker. Direction turns the global server tick into
 * the current angle. Each Update redraws the line through the static blocker list and destroys the
 * shell once endTime is reached. Blockers such as DefenceFieldShell add and remove themselves, so
 * every ray sees the same set.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Battle.Weapons;
using UnityEngine;

namespace Battle.Weapons
{
	public sealed class DeathRayShell: Shell, IUpdatable
	{
		private LinedEffectView _view;
		private Vector3 startPos;
		private int radius;
		private int angleStart;
		private int angleEnd;
		private long startTime;
		private long endTime;
		public DeathRayShell( int shellId, EntityType inShellType, 
							Vector3 startPos, int radius, int angleStart, int angleEnd, bool CCW, long startTime, long endTime) 
		:base(shellId, inShellType, null)
		{
			this.startPos = startPos;
			this.radius = radius;
			this.angleStart = angleStart;
			this.angleEnd = angleEnd;
			// Shift the end angle so the lerp in Direction turns the requested way:
			// counter-clockwise from 350 to 10 becomes 350 to 370, a 20 degree sweep, and
			// clockwise from 10 to 350 becomes 10 to -10.
			if (CCW && (angleStart > angleEnd)) {
				this.angleEnd += 360;
			}
			if (!CCW && (angleStart < angleEnd)) {
				this.angleEnd -= 360;
			}
			this.startTime = startTime;
			this.endTime = endTime;
		}

		/// <summary>
		/// Shared by all death rays; AddBlocker ignores a blocker that is already listed.
		/// </summary>
		private static List<IDeathRayBlocker> _blockers = new List<IDeathRayBlocker>();

		void IUpdatable.Update(long serverTime)
		{
			UpdatePositions();
			DestroyIfTimeElapsed();
		}

		protected override PoolItem InitAndInstantiateGameObject(float offset)
		{
			// _view must be set before UpdatePositions draws into it; the base constructor
			// received a null trajectory, so the base placement is not used.
			_view = GetShell() as LinedEffectView;
			UpdatePositions();
			return _view;
		}

		protected override PoolItem GetShell()
		{
			return BattleResourceContainer.Instance.GetDeathRayGameObject();
		}

		public override void Destroy()
		{
			// Pushed first; Shell.Destroy skips items already in the pool, so this view is not
			// pushed twice.
			Pool.Instance.Push(_view);
			base.Destroy();
		}

		private void UpdatePositions() {
			var rayEnd = startPos + Direction * radius;
			rayEnd = GetBlockedRayEnd(startPos, rayEnd);
			_view.UpdateView(startPos, rayEnd);
		}

		private void DestroyIfTimeElapsed() {
			// Reads the global tick, not the Update argument.
			if (AppGlobalVariables.ServerTick < endTime) {
				return;
			}
			Destroy();
		}

		public override bool IsSingleUse
		{
			get
			{
				return false;
			}
		}

		public static void AddBlocker(IDeathRayBlocker blocker) {
			if (_blockers.Contains(blocker)) {
				return;
			}
			_blockers.Add(blocker);
		}

		public static void RemoveBlocker(IDeathRayBlocker blocker) {
			_blockers.Remove(blocker);
		}

		public static Vector2 GetBlockedRayEnd(Vector2 rayStart, Vector2 rayEnd)
		{
			// Tests the segment against the half circle whose diameter runs from Pt1 to Pt2 and
			// which faces Forward. A hit replaces the end only if it is closer to rayStart, so the
			// result is the nearest hit or the unchanged end. Each call also draws every blocker
			// on the debug panel.
			foreach (var blocker in _blockers)
			{
				DebugPanel.DrawHalfCircle((blocker.Pt1 + blocker.Pt2) * 0.5f, (blocker.Pt1 - blocker.Pt2).magnitude * 0.5f, blocker.Forward, Color.green, 0f);
				Vector2 intersect;
				if (MathHlp.RayHalfCircleIntersection(rayStart, rayEnd, blocker.Pt1, blocker.Pt2, (blocker.Pt1 - blocker.Pt2).magnitude * 0.5f, blocker.Forward, out intersect)) {
					if (Vector2.SqrMagnitude(rayStart - rayEnd) > Vector2.SqrMagnitude(rayStart - intersect)) {
						rayEnd = intersect;
					}
				}
			}
			return rayEnd;
		}

		public override Vector3 Position {
			get { return startPos; }
		}

		public override Vector3 Direction {
			get {
				// Mathf.Lerp clamps the fraction to 0..1, so the angle stays at angleEnd after
				// endTime; start 0, end 90 and half the time gone give 45 degrees, turned about z
				// from +x.
				float angle = Mathf.Lerp(angleStart, angleEnd, ((float)(AppGlobalVariables.ServerTick - startTime)) / ((float)(endTime - startTime)));
				return Quaternion.AngleAxis(angle, Vector3.forward) * Vector3.right;
			}
		}
	}

	/// <summary>
	/// A blocker with fixed points that can draw itself for debugging.
	/// </summary>
	public class DebugDeathRayBlocker : IDeathRayBlocker
	{
		private Vector2 _pt1;
		private Vector2 _pt2;
		private Vector2 _forward;

		public DebugDeathRayBlocker(Vector2 pt1, Vector2 pt2, Vector2 forward) {
			_pt1 = pt1;
			_pt2 = pt2;
			_forward = forward;
		}

		public void DrawDebug() {
			Debug.DrawLine(_pt1, _pt2);
			DebugPanel.DrawHalfCircle((_pt1 + _pt2) * 0.5f, (_pt1 - _pt2).magnitude * 0.5f, _forward, Color.green, 0f);
		}

		#region IDeathRayBlocker impl

		public Vector2 Pt1 {
			get { return _pt1; }
		}
		public Vector2 Pt2 {
			get { return _pt2; }
		}
		public Vector2 Forward {
			get { return _forward; }
		}

		#endregion
	}
}
