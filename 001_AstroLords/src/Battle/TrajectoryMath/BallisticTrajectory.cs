/*
 * Computes projectile positions under constant gravity from a start point and a launch velocity,
 * with time in milliseconds. It serves both trajectories read from command data and aiming
 * previews. It also inverts the motion to find the angle and power that send a shot through a
 * given point. In both directions of the conversion, launch speed is power times the weapon's
 * PowerMultiply times 2.
 */
using Astrolords.Datatypes;
using Battle.Weapons;
using UnityEngine;

namespace Battle.TrajectoryMath
{
	public class BallisticTrajectory : Trajectory
	{
		public readonly Vector2 StartPosition;
		public readonly Vector2 Speed;
		public readonly Vector2 Gravity;

		public BallisticTrajectory(CommandData data)
		{
			StartPosition = data.GetVector2("xy0");
			Speed = data.GetVector2("dXy");
			data = data.GetCommandData("gravityControl");
			Gravity = new Vector2(data.GetFloat("gravityX"), data.GetFloat("gravityY"));
		}

		
		private Vector2 GetGravity(long t)
		{
			return Gravity * t * t / (1000f * 1000f * 2f);
		}

		public override Vector2 GetAtElapsedTime(long elapsedTime)
		{
			return GetPosition(elapsedTime, StartPosition, Speed, Gravity);
		}

		private static Vector2 GetPosition(long elapsedTime, Vector2 startPosition, Vector2 speed, Vector2 gravity)
		{
			if (elapsedTime < 0)
			{
				return startPosition;
			}
			// Position is start + speed·t/1000 + gravity·t²/(2·1000²). With t in milliseconds,
			// speed and gravity are per second and per second squared. Negative times stay at the
			// start.
			return gravity * elapsedTime * elapsedTime / (1000f * 1000f * 2f) +
			       startPosition + speed * elapsedTime / 1000f;
		}

		public static void GetPositions(long[] elapsedTime, Vector2 startPosition, int angle, int power, Weapon weapon, Vector2[] result)
		{
			if (weapon.Config == null)
				return;
			float coeff = weapon.Config.PowerMultiply;
			float bulletSpeed = power * coeff * 2;
			// Velocity components are rounded to whole units. The preview takes gravity from
			// BattleConfig rather than from command data.
			var speed = new Vector2(Mathf.RoundToInt(bulletSpeed*Mathf.Cos(Mathf.Deg2Rad*angle)), Mathf.RoundToInt(bulletSpeed * Mathf.Sin(Mathf.Deg2Rad * angle)));
			for (int i = 0; i < elapsedTime.Length; i++)
			{
				result[i] = GetPosition(elapsedTime[i], startPosition, speed, new Vector2(BattleConfig.Instance.GravityX, BattleConfig.Instance.GravityY));
			}
		}

		/// <summary>
		/// Get the vector that starts at 0 and goes through the pt and intersects the circle of maxPower radius (first intercetion).
		/// </summary>
		public static void GetAnglePowerThroughPoint(Vector2 pt, Weapon weapon, int maxPower, out int angle, out int power)
		{
			if (weapon.Config == null)
			{
				angle = 0;
				power = 0;
				return;
			}
			Vector2 gravity = -BattleConfig.Instance.Gravity;

			// For a flight time T, the launch velocity through pt is pt/T + gravity·T/2, with
			// gravity already negated here. Setting its squared length equal to the maximum speed
			// squared gives a·T⁴ − b·T² + c = 0, which is solved below as a quadratic in T².
			float c = pt.sqrMagnitude;
			float a = gravity.sqrMagnitude/4;
			float b = Mathf.Pow(maxPower*weapon.Config.PowerMultiply*2, 2) - Vector2.Dot(gravity, pt);

			float d = b*b - 4*c*a;

			// A negative discriminant means pt cannot be reached at maximum speed. In that case a
			// 45° or 135° full-power shot toward pt's side is returned.
			if (d < 0)
			{
				if (pt.x > 0)
					angle = 45;
				else 
					angle = 135;

				power = maxPower;
				return;
			}
			float srd = Mathf.Sqrt(d);

			// r1 and r2 are the long and short flight times that reach pt at exactly the maximum
			// speed. r3 is the flight time of the slowest launch that reaches pt. r1 is taken when
			// positive, and r2 or r3 replace it when they are positive and smaller.
			float r1 = Mathf.Sqrt((b + srd)/(2*a));
			float r2 = Mathf.Sqrt((b - srd)/(2*a));
			float r3 = Mathf.Sqrt(Mathf.Sqrt(c/a));

			float res = -1;

			if (r1 > 0)
				res = r1;

			if (r2 > 0 && r2 < res)
				res = r2;

			if (r3 > 0 && r3 < res)
				res = r3;

			// Example: pt (100,0), BattleConfig gravity (0,-10) and a maximum speed of 50 give
			// roots of about 9.79 and 2.04. T = 2.04 yields a velocity near (49, 10.2), so the
			// angle truncates to 11 and power lands at or just below maxPower.
			var speed = new Vector2(pt.x/res + gravity.x*res/2, pt.y/res + gravity.y*res/2);

			power = (int) (speed.magnitude/(weapon.Config.PowerMultiply*2));
			angle = (int) (Mathf.Rad2Deg * Mathf.Atan2(speed.y, speed.x));
		}
	}
}
