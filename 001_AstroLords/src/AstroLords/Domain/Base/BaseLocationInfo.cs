/*
 * Longitude and latitude pair for a base, read from and written to CommandData under the keys
 * "lng" and "lat". Clone gives an independent copy. The formatted string comes from
 * OortLocationModel.GetFormattedLocationString, so both location types print the same way.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Base;

namespace AstroLords.Domain.Base
{
    [Obsolete]
    public class BaseLocationInfo : DomainObject
    {

        public float longitude;
        public float latitude;

        public BaseLocationInfo(float longitude, float latitude)
        {
            this.longitude = longitude;
            this.latitude = latitude;
        }

        public BaseLocationInfo(CommandData data) 
		{
			longitude = data.GetFloat("lng");
			latitude = data.GetFloat("lat");
		}

		public BaseLocationInfo Clone() 
		{
			return new BaseLocationInfo(longitude, latitude);
		}

		public CommandData commandData {
			get 
			{
				CommandData result = new CommandData();
				result.SetFloat("lng", longitude);
				result.SetFloat("lat", latitude);
				return result;
			}
		}

        public string getFormatedLocation
        {
            get
            {
                return GetLocationString(longitude, latitude);
            }
        }

        /// <summary>
        /// Puts the formatted location in brackets after the class name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[BaseLocationInfo: {0}]", getFormatedLocation);
        }

        public static string GetLocationString(float longitude, float latitude)
        {
            return OortLocationModel.GetFormattedLocationString(longitude, latitude);
        }
	}
}
