/*
 * Defines the trajectory model for shells, ships and asteroids. An abstract Trajectory maps
 * milliseconds elapsed since StartServerTime to a 2D position, and static, linear and
 * looping-spline kinds implement that mapping. CreateTrajectory reads the "trajectoryType" field
 * of command data to pick the kind and set its start time. The base class converts global server
 * ticks into elapsed time and estimates direction from positions one second apart. It also eases
 * rendered objects toward the exact position at a capped per-frame speed, recording whether they
 * have caught up.
 */
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

namespace Battle.TrajectoryMath
{
	using Assets.Scripts.AstroLords.Config;
	using System.Collections.Generic;

	using Debug = UnityEngine.Debug;
	using System;

	/// <summary>
	/// Moves in a straight line from xy0 to xy1 over maxT milliseconds, then rests at xy1.
	/// </summary>
	public class LinearTrajectory : Trajectory
	{
		private long _maxTime;
		private readonly Vector2 _startPosition = Vector2.zero;
		private readonly Vector2 _endPosition = Vector2.zero;

		public LinearTrajectory(CommandData data)
		{
			_startPosition = data.GetVector2("xy0");
			_endPosition = data.GetVector2("xy1");
			_maxTime = data.GetLong("maxT");
		}

		public override Vector2 GetAtElapsedTime(long elapsedTime)
		{
			return GetPosition(elapsedTime, _startPosition, _endPosition, _maxTime);
		}

		private static Vector2 GetPosition(long elapsedTime, Vector2 startPos, Vector2 endPos, long duration)
		{
			// Times before the start clamp to the start and times past the duration clamp to the
			// end, so Lerp only receives a fraction in (0, 1].
			if (elapsedTime <= 0)
			{
				return startPos;
			}
			if (elapsedTime > duration)
			{
				return endPos;
			}
			float percent = (float)elapsedTime / duration;
			if (float.IsNaN(percent) || float.IsInfinity(percent))
			{
				percent = 0;
			}
			return Vector2.Lerp(startPos, endPos, percent);
		}

		public static void GetPositions(long[] elapsedTime, Vector2 startPosition, int angle, int power, Weapon weapon, Vector2[] result)
		{
			// Aiming preview: a fixed 4000-unit line at the given angle, covered in 11600 ms;
			// power and weapon do not affect it. At angle 90 the end is start + (0, 4000), and at
			// 5800 ms the point is start + (0, 2000).
			Vector2 endPosition = XY(4000, angle) + startPosition;
			long time = (long)11600;
			for (int i = 0; i < elapsedTime.Length; i++)
			{
				result[i] = GetPosition(elapsedTime[i], startPosition, endPosition, time);
			}
		}

		private static Vector2 XY(long length, int angle)
		{
			float xTmp = length * Mathf.Cos(Mathf.Deg2Rad * angle);
			float yTmp = length * Mathf.Sin(Mathf.Deg2Rad * angle);

			// Components are rounded to whole units.
			return new Vector2(Mathf.RoundToInt(xTmp), Mathf.RoundToInt(yTmp));
		}

		public override string ToString()
		{
			return string.Format("LinearTrajectory: xy0 {0}, xy1 {1}, maxT {2}, startTime {3}", 
				_startPosition, _endPosition, _maxTime, StartServerTime);
		}

		public override bool IsFinishedMoving()
		{
			// Uses the raw ServerTick, not the smoothed tick used for drawn positions.
			return AppGlobalVariables.ServerTick >= StartServerTime + _maxTime;
		}

		public override long MaxTime
		{
			get { return _maxTime; }
		}

		public override Vector2 EndPosition
		{
			get { return _endPosition; }
		}
	}

	/// <summary>
	/// A fixed point: every time maps to xy, it reports itself finished, and its duration is 0.
	/// </summary>
	public class StaticTrajectory : Trajectory
	{
		/// <summary>
		/// Set from the "xy" key when CreateTrajectory builds this type through
		/// CommandDeserializer; the constructor sets nothing.
		/// </summary>
		[CommandDeserializable("xy")]
		private readonly Vector2 _xy = Vector2.zero;
		
		public StaticTrajectory()
		{
		}

		public override Vector2 GetAtElapsedTime(long elapsedTime)
		{
			return _xy;
		}

		public override bool IsFinishedMoving()
		{
			return true;
		}

		public override long MaxTime
		{
			get { return 0; }
		}

		public override Vector2 EndPosition
		{
			get { return _xy; }
		}
	}

	/// <summary>
	/// A looping Catmull-Rom spline through the control points, traversed once per TravelDuration
	/// milliseconds with equal time per segment.
	/// </summary>
	public class SplineTrajectory : Trajectory
	{
		public readonly List<Vector2> ControlPoints = new List<Vector2>();
		[CommandDeserializable("id")]
		public readonly int Id;
		[CommandDeserializable("travelDuration")]
		public readonly int TravelDuration;
		private readonly int _deltaT;

		public SplineTrajectory(int travelDuration, Vector2[] controlPoints, long creationServerTime, int id = -1)
		{
			StartServerTime = creationServerTime;
			TravelDuration = travelDuration;
			ControlPoints.AddRange(controlPoints);
			// Time per segment uses integer division: 4 points over 9000 ms give 3000 ms each.
			_deltaT = TravelDuration / (ControlPoints.Count - 1);
			Id = id;
		}

		public SplineTrajectory(CommandData data, long creationServerTime)
		{
			StartServerTime = creationServerTime;
			TravelDuration = data.GetInt("travelDuration");
			Id = data.GetInt("id");
			foreach (CommandData controlPointData in data.GetArray("controlPoints"))
			{
				Vector2 point = new Vector2(controlPointData.GetInt("x"), controlPointData.GetInt("y"));
				ControlPoints.Add(point);
			}
			_deltaT = TravelDuration / (ControlPoints.Count - 1);
		}

		public override Vector2 GetAtElapsedTime(long elapsedTime)
		{
			// The phase comes from absolute server time (elapsed plus start) modulo the loop
			// length, so the position repeats every TravelDuration.
			elapsedTime = (elapsedTime + StartServerTime) % TravelDuration;
			// At phase 4500 with _deltaT 3000, curve is 1 and t is 0.5. The point then lies
			// between control points 1 and 2, shaped by points 0 and 3.
			int curve = (int)(elapsedTime / _deltaT);

			// Neighbours past either end clamp to the first or last point, which repeats the
			// endpoint for the outer segments.
			Vector2 p0 = ClampPoint(curve - 1);
			Vector2 p1 = ClampPoint(curve);
			Vector2 p2 = ClampPoint(curve + 1);
			Vector2 p3 = ClampPoint(curve + 2);

			double t = (double)(elapsedTime - _deltaT * curve) / _deltaT;

			return Eq(t, p0, p1, p2, p3);
		}

		/// <summary>
		/// Catmull-Rom basis: at t = 0 the result is p2, at t = 1 it is p3, and p1 and p4 set the
		/// tangents.
		/// </summary>
		private static Vector2 Eq(double t, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
		{
			double t2 = t*t;
			double t3 = t2*t;

			double h00 = 0.5f*(-t3 + 2*t2 - t);
			double h01 = 0.5f*(3*t3 - 5*t2 + 2);
			double h10 = 0.5f*(-3*t3 + 4*t2 + t);
			double h11 = 0.5f*(t3 - t2);

			return new Vector2((float)(p1.x * h00 + p2.x * h01 + p3.x * h10 + p4.x * h11),
				(float)(p1.y * h00 + p2.y * h01 + p3.y * h10 + p4.y * h11));
		}

		private Vector2 ClampPoint(int p)
		{
			p = Math.Min(Math.Max(p, 0), ControlPoints.Count - 1);
			// For an empty list the clamp yields -1, which returns the zero vector.
			return p < 0 ? Vector2.zero : ControlPoints[p];
		}

		public override string ToString()
		{
			return string.Format("travelDuration: {0}, deltaT: {1}",  TravelDuration, _deltaT);
		}

		/// <summary>
		/// Copies the points into a new array so the clone has its own list, while keeping the same
		/// Id, duration and start time.
		/// </summary>
		public SplineTrajectory Clone()
		{
			Vector2[] points = new Vector2[ControlPoints.Count];
			for (int i = 0; i < ControlPoints.Count; i++)
			{
				points[i] = ControlPoints[i];
			}
			return new SplineTrajectory(TravelDuration, points, StartServerTime, Id);
		}
	}

	public abstract class Trajectory : IBindable
	{
		/// <summary>
		/// Returns 2D position at specified time.
		/// </summary>
		/// <param name="elapsedTime">Contains time that passed from the start of shell movement</param>
		/// <returns>current x-z position of the entity</returns>
		public abstract Vector2 GetAtElapsedTime(long elapsedTime);

		/// <summary>
		/// Uses the smoothed tick for drawn positions, while the derivative methods below use the
		/// raw ServerTick.
		/// </summary>
		public Vector2 GetAtServerTime()
		{
			long elapsedTime = AppGlobalVariables.SmoothServerTick - StartServerTime;
			return GetAtElapsedTime(elapsedTime);
		}

		public virtual Vector2 StartPosition
		{
			get { return GetAtElapsedTime(0); }
		}

		/// <summary>
		/// It returns a vector with x1 - x2 as x and y1 - y2 as Y
		/// </summary>
		/// <param name="ms">Contains time that passed from the start of shell movement</param>
		/// <returns>Trajectory direction</returns>
		public Vector2 GetDerivativeAtElapsedTimeNotNormalized(long ms)
		{
			// Direction is the displacement over the last 1000 ms, with the earlier sample clamped
			// to time 0. At ms 0 both samples are the same point and the result is zero.
			var cur = GetAtElapsedTime(ms);
			long prevTime = ms - 1000;
			if (prevTime < 0)
			{
				prevTime = 0;
			}
			var prev = GetAtElapsedTime(prevTime);
			return cur - prev;
		}

		public Vector2 GetDerivativeAtElapsedTimeNormalized(long ms)
		{
			var direction = GetDerivativeAtElapsedTimeNotNormalized(ms);
			// Unity's Normalize sets a near-zero vector to zero instead of dividing by its length.
			direction.Normalize();
			return direction;
		}

		public Vector2 GetDerivativeAtServerTime()
		{
			long elapsedTime = AppGlobalVariables.ServerTick - StartServerTime;
			return GetDerivativeAtElapsedTimeNormalized(elapsedTime);
		}

		public Vector2 GetDerivativeAtServerTimeNotNormalized()
		{
			long elapsedTime = AppGlobalVariables.ServerTick - StartServerTime;
			return GetDerivativeAtElapsedTimeNotNormalized(elapsedTime);
		}

		private long _startServerTime;

		/// <summary>
		/// Reading before any assignment logs an error and returns 0. The setter marks the value as
		/// set, and subclasses can do so through _startServerTimeInited.
		/// </summary>
		public virtual long StartServerTime
		{
			get
			{
				if (!_startServerTimeInited)
				{
					Debug.LogError("Getting not inited StartServerTime");
				}
				return _startServerTime;
			}
			set
			{
				_startServerTime = value;
				_startServerTimeInited = true;
			}
		}

		private bool _smoothPosNotEqualsRealPos;

		public bool SmoothPosNotEqualsRealPos
		{
			get { return _smoothPosNotEqualsRealPos; }
			private set { _smoothPosNotEqualsRealPos = value; }
		}

		public Vector3 UpdateShipPositionSmoothly(Vector3 prevPos)
		{
			return UpdatePositionSmoothly(prevPos, false);
		}

		public Vector3 UpdateBulletPositionSmoothly(Vector3 prevPos)
		{
			return UpdatePositionSmoothly(prevPos, true);
		}

		/// <summary>
		/// Moves prevPos toward the exact position by at most deltaTime × TimeScale × 3000 for
		/// bullets, or × 300 for ships, per frame, ignoring z in the distance. Example: deltaTime
		/// 0.02 and TimeScale 1 give a ship step of 6, so a gap of 30 shrinks by 6 and a gap of 4
		/// snaps.
		/// </summary>
		private Vector3 UpdatePositionSmoothly(Vector3 prevPos, bool isBulletOrShip)
		{
			Vector3 result;
			var realPos = (Vector3) GetAtServerTime();
            var diff = realPos - prevPos;
            diff.z = 0;
            var length = diff.magnitude;
			float speed = UnityEngine.Time.deltaTime * AppGlobalVariables.TimeScale;
			if (isBulletOrShip)
				speed *= 3000;//Shells speed is higher than ships, and it leaves a visible gap after scale anomaly without the fix
			else
				speed *= 300;
			// Max with float.Epsilon makes a zero gap snap even when the step is 0, avoiding a 0/0
			// division below. Snapping returns z 0 from the 2D position, while a partial step
			// keeps prevPos.z.
			if (length < Mathf.Max(speed, float.Epsilon))
			{
                result = realPos;
                _smoothPosNotEqualsRealPos = false;
			}
			else
			{
                result = prevPos + diff*(speed/length);
                _smoothPosNotEqualsRealPos = true;
			}
			return result;
		}

		public virtual bool IsFinishedMoving()
		{
			return false;
		}

		/// <summary>
		/// Defaults for open-ended kinds: no finish time and a zero end position.
		/// </summary>
		public virtual long MaxTime
		{
			get { return int.MaxValue; }
		}

		public virtual Vector2 EndPosition
		{
			get { return Vector3.zero; }
		}

		public static Trajectory CreateTrajectory(CommandData trajectoryData, long startServerTime, IDictionary<int, SplineTrajectory> splines = null)
		{
			if (trajectoryData == null)
			{
				Debug.LogError("trajectoryData");
			}
			Trajectory trajectory;
			// The type field is narrowed to a byte before being read as a TrajectoryType.
			var type = (TrajectoryType) (byte) trajectoryData.GetInt("trajectoryType");
			switch (type)
			{
				case TrajectoryType.Static:
					trajectory = CommandDeserializer.Deserialize<StaticTrajectory>(trajectoryData);
					break;
				case TrajectoryType.Linear:
					trajectory = new LinearTrajectory(trajectoryData);
					break;
				case TrajectoryType.Ballistic:
					trajectory = new BallisticTrajectory(trajectoryData);
					break;
				case TrajectoryType.Asteroid:
					// Asteroids return early and keep their own start time of -timeshift instead
					// of startServerTime.
					return new AsteroidTrajectory(trajectoryData, splines);
				default:
					throw new InvalidOperationException(string.Format("invalid trajectory type: {0}", type));
			}
			trajectory.StartServerTime = startServerTime;
			return trajectory;
		}

		private static Vector2 XY(long length, int angle)
		{
			float xTmp = length*Mathf.Cos(Mathf.Deg2Rad*angle);
			float yTmp = length*Mathf.Sin(Mathf.Deg2Rad*angle);

			return new Vector2(Mathf.RoundToInt(xTmp), Mathf.RoundToInt(yTmp));
		}

		protected bool _startServerTimeInited;
	}
}
