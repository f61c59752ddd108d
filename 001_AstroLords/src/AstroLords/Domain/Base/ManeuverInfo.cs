/*
 * Describes a course change for a base: bearing, speed, an optional target point, and the shifts
 * and end time the server reports. Values read from the server mark it enabled, while the public
 * local constructor leaves it disabled. Bearing, latitude and longitude are normalised by
 * GeometryUtils on every write, and ToPoint tells whether a target exists.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;
using AstroLords.Base;

namespace AstroLords.Domain.Base
{
    [Obsolete]
    public class ManeuverInfo
    {
        float _bearing;

        public float bearing
        {
            get { return _bearing; }
            set { _bearing = GeometryUtils.correctAngle(value); }
        }

        public float bearingShift;

        public bool accelerated;

        public BaseLocationInfo targetLocation;

        public float latitude
        {
            get { return targetLocation.latitude; }
            // Writes through to targetLocation, so a target must already be set.
            set { targetLocation.latitude = GeometryUtils.correctLatitude(value); }
        }

        public float longitude
        {
            get { return targetLocation.longitude; }
            set { targetLocation.longitude = GeometryUtils.correctLongitude(value); }
        }
        
        public readonly bool enabled;

        public float speedShift;
        public long endTime;

        private float _speed;

        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public int neededEnergy;
        public int neededMinerals;

        public DateTime time;
        public DateTime arrivalTime;

        private ManeuverInfo(BaseLocationInfo targetLocation) 
        {
            // Clones the location so later edits to the caller's object do not move this target.
            this.targetLocation = targetLocation == null ? null : targetLocation.Clone();
            
            enabled = false;
        }

		public ManeuverInfo(float bearing,float speed,BaseLocationInfo location) : this(location) 
        {
	        this.bearing = bearing;
	        accelerated = false;
	        this.speed = speed;
		}

		public ManeuverInfo(CommandData data) 
        {
			enabled = true;

			bearing = data.GetFloat("bearing");
			accelerated = data.GetBool("accelerated");
			speed = data.GetFloat("speed");

			if(data.ContainsKey("bearingShift")) bearingShift = data.GetFloat("bearingShift");
			if(data.ContainsKey("speedShift")) speedShift = data.GetFloat("speedShift");
			if(data.ContainsKey("endTime")) endTime = data.GetLong("endTime");
			// Only a "destination" key gives a target, and that makes ToPoint true.
			if(data.ContainsKey("destination")) targetLocation = new BaseLocationInfo(data.GetCommandData("destination"));
		}

		/// <summary>
		/// Counts two maneuvers as equal when speed and bearing each differ by at most 0.5, e.g.
		/// speeds 10.3 and 10.7. The target point is not compared.
		/// </summary>
		public bool isEqual(ManeuverInfo maneuver) {
			if(Mathf.Abs(maneuver.speed - speed) <=  0.5f
				&& Mathf.Abs(maneuver.bearing - bearing) <= 0.5f ) {
					return true;
			}else {
				return false;
			}
		}

		public bool ToPoint
		{
            get { return this.targetLocation != null; }
		}
        
	}

}
