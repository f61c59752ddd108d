/*
 * Draws server-supplied debug lines and circles in white for a limited time.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.BattleEvents
{
	public class EventDrawDebugGeometry : BattleEvent
	{
		List<Vector2> _linePts;

		List<Vector2> _circleCenters;
		List<float> _circleRadiuses;
		private float _duration;

		public EventDrawDebugGeometry (CommandData data, long battleServerTime) : base (data, battleServerTime)
		{
			CommandDeserializer.Deserialize (this, data);
			// The payload duration is in milliseconds and Unity's draw calls take seconds, so 1500
			// becomes 1.5.
			_duration = data.GetInt ("duration") * 0.001f;

			_circleCenters = new List<Vector2> ();
			_circleRadiuses = new List<float> ();

			if (data.ContainsKey ("circles"))
			{
				var circles = data.GetArray ("circles");
				// Radii and centers are parallel lists filled together, so index i in both
				// describes the same circle.
				foreach (CommandData circle in circles)
				{
					_circleRadiuses.Add (circle.GetFloat ("radius"));
					_circleCenters.Add (circle.GetVector2 ("xy"));
				}
			}

			_linePts = new List<Vector2> ();
			if (data.ContainsKey ("lines"))
			{
				var lines = data.GetArray ("lines");
				// Each line adds two points, start then end, which is why Execute walks the list
				// in steps of two.
				foreach (CommandData line in lines)
				{
					_linePts.Add (line.GetVector2 ("xy0"));
					_linePts.Add (line.GetVector2 ("xy1"));
				}
			}
		}
		
		public override void Execute ()
		{
			for (int i = 0; i < _linePts.Count; i += 2)
			{
				Debug.DrawLine (_linePts[i], _linePts[i + 1], Color.white, _duration);
			}
			
			for (int i = 0; i < _circleCenters.Count; i++)
			{
				DebugPanel.DrawCircle (_circleCenters[i], _circleRadiuses[i], Color.white, _duration);
			}
		}
	}
}
