/*
 * Read-only location: float longitude and latitude, an empty flag, formatting, and conversion to a
 * BaseLocationInfo.
 */
using AstroLords.Domain.Base;

namespace AstroLords.Base
{
    public interface IReadonlyOortLocationModel
    {
        /// <summary>
        /// Returns the concrete OortLocationModel type.
        /// </summary>
        OortLocationModel Clone();
        float Longitude { get; }
        float Latitude { get; }
        bool IsEmpty {get;}

        string ToFormattedString();

        BaseLocationInfo ToBaseLocation();
    }
}
