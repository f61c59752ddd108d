/*
 * Moves an asteroid along its own clone of a shared looping spline chosen by id. It adds fixed x
 * and y shifts to each point and wraps x across the scene width. The start time is set to the
 * negative time shift.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.TrajectoryMath
{
	public class AsteroidTrajectory : Trajectory
	{
		private SplineTrajectory _spline;
		private readonly int _timeShift;
		private readonly int _yShift;
		private readonly int _xShift;
		private readonly int _splineId;

		public AsteroidTrajectory(CommandData data, IDictionary<int, SplineTrajectory> splines)
		{
			_timeShift = data.GetInt("timeshift");
			_yShift = data.GetInt("yShift");
			_xShift = data.GetInt("xShift");
			_splineId = data.GetInt("splineId");
			// GetAtServerTime subtracts the start time, so a start of -timeshift makes the elapsed
			// time passed to the spline equal to the server tick plus the shift.
			StartServerTime = -_timeShift;

			SetSpline(splines);
		}

		public void SetSpline(IDictionary<int, SplineTrajectory> splines)
		{
			if (!splines.ContainsKey(_splineId))
			{
				Debug.LogError(string.Format("spline with id={0} does not exist", _splineId));
			}
			_spline = splines[_splineId].Clone();
			_startServerTimeInited = true;
		}

		public override Vector2 GetAtElapsedTime(long elapsedTime)
		{
			var newPos = _spline.GetAtElapsedTime(elapsedTime);
			// Only x wraps. With a scene width of 2000, a spline x of 1900 and an xShift of 300
			// give 2200 % 2000 = 200. y is shifted but not wrapped.
			return new Vector2((newPos.x + _xShift) % BattleConfig.Instance.SceneWidth, newPos.y + _yShift);
		}
	}
}
