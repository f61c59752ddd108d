/*
 * Holds a longitude and latitude pair clamped to -180..180 and -90..90, and notifies observers
 * whenever it is set. It has helpers for cloning, comparing within a tolerance, formatting,
 * interpolating and converting to and from BaseLocationInfo.
 */
using AstroLords.Domain.Base;
using AstroLords.Observers;
using UnityEngine;
using Astrolords.Datatypes;

namespace AstroLords.Base {
    public class OortLocationModel : Observable, IReadonlyOortLocationModel {

        public float Longitude { get; private set; }
        public float Latitude { get; private set; }

        public OortLocationModel(float longitude, float latitude) {
            SetLocation(longitude, latitude);
        }

        public OortLocationModel(BaseLocationInfo location) : this(location.longitude, location.latitude) {}

        public void SetLocation(float longitude, float latitude) {
            // Out-of-range values are clamped, not wrapped: longitude 200 becomes 180 and latitude
            // -95 becomes -90.
            Longitude = ClampLongitude(longitude);
            Latitude = ClampLatitude(latitude);

            NotifyObservers();
        }

        public override string ToString() {
            return string.Format("[Long={0}, Lat={1}]", Longitude, Latitude);
        }

        public void UpdateFrom(IReadonlyOortLocationModel location) {
            SetLocation(location.Longitude, location.Latitude);
        }

        public bool IsEmpty {
            get {
                // True only when both coordinates are exactly zero, since float.Epsilon is the
                // smallest positive float.
                return Mathf.Abs(Longitude) < float.Epsilon && Mathf.Abs(Latitude) < float.Epsilon;
            }
        }

        public OortLocationModel Clone() {
            return new OortLocationModel(Longitude, Latitude);
        }

        /// <summary>
        /// Clears listeners
        /// </summary>
        public void Destroy() {
            ClearObservers();
        }

        public static string GetFormattedLocationString(float longitude, float latitude) {
            // Truncates toward zero, then formats with the current culture's group separators; for
            // example, 1234.7 and -5.9 give "X 1,234 Y -5" in an English culture.
            return string.Format("X {0:N0} Y {1:N0}", (int)longitude, (int)latitude);
        }

        public static string GetFormattedLocationString(IReadonlyOortLocationModel location) {
            return GetFormattedLocationString(location.Longitude, location.Latitude);
        }

        public string ToFormattedString() {
            return GetFormattedLocationString(this);
        }

        public override bool Equals(object obj) {
            OortLocationModel loc = obj as OortLocationModel;
            if (loc == null) {
                return false;
            }

            // Coordinates closer than 0.01 on both axes count as equal.
            return Mathf.Abs(loc.Longitude - Longitude) < 0.01f &&
                   Mathf.Abs(loc.Latitude - Latitude) < 0.01f;
        }

        public static OortLocationModel DeserializeLocation(CommandData data) {
            float longitude = data.GetFloat("lng");
            float latitude = data.GetFloat("lat");

            return new OortLocationModel(longitude, latitude);
        }

        public BaseLocationInfo ToBaseLocation() {
            return new BaseLocationInfo(Longitude, Latitude);
        }

        public static IReadonlyOortLocationModel Lerp(IReadonlyOortLocationModel loc1, IReadonlyOortLocationModel loc2, float t) {
            // Mathf.Lerp clamps t to 0..1, and the constructor clamps the result again; t 0.5
            // between longitudes 10 and 30 gives 20.
            return new OortLocationModel(Mathf.Lerp(loc1.Longitude, loc2.Longitude, t),
                                         Mathf.Lerp(loc1.Latitude, loc2.Latitude, t));
        }

        public static float ClampLongitude(float longitude) {
            if (longitude < -180) longitude = -180;
            if (longitude > 180) longitude = 180;

            return longitude;
        }

        public static float ClampLatitude(float latitude) {
            if (latitude < -90) latitude = -90;
            if (latitude > 90) latitude = 90;

            return latitude;
        }
    }
}
