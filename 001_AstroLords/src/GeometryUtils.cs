/*
 * Converts between latitude and longitude in degrees and 3D points on a sphere centred at the
 * origin, measures great-circle distances and headings, and projects destination points along a
 * heading. getSphereLocation and GetOortLocationByPoint are inverse mappings, so a point can be
 * rotated in 3D and read back as angles. Radar sectors are laid out as a hexagonal grid: a lazily
 * built table maps each sector index to an axial hex offset, GetRadarHexCenter turns that offset
 * into two rotations of the radar's sphere point, and GetClosestHexInd scans those centres for the
 * one nearest a target. The remaining helpers wrap or clamp longitudes, latitudes and angles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Base;
using UnityEngine;
using AstroLords.Domain.Base;

public static class GeometryUtils 
{
    /// <summary>
    /// Shared by every radar lookup and filled once by InitHexCachedGeometry. Index 0 is the centre
    /// offset (0,0), and rings 1 to 10 follow, ring j adding 6j entries, so the list holds 331
    /// entries. Each entry's x and y are step counts along the two hex axes.
    /// </summary>
    private static List<Vector2> HexShiftsByInd;
    /// <summary>
    /// The six axial unit steps, in the order InitHexCachedGeometry walks them around each ring;
    /// reordering them changes which sector index lands on which hex.
    /// </summary>
    private static List<Vector2> RadarPathVectors = new List<Vector2>()
    {
        new Vector2(1, -1),
        new Vector2(0, -1),
        new Vector2(-1, 0),
        new Vector2(-1, 1),
        new Vector2(0, 1),
        new Vector2(1, 0),
    };

    /// <summary>
    /// Получить координаты на сфере, где долгота и широта заданы в градусах, а радиус - в произвольных единицах
    /// </summary>
    /// <param name="longitude">Долгота</param>
    /// <param name="latitude">Широта</param>
    /// <param name="radius">Радиус сферы, на которой лежит точка</param>
    /// <returns></returns>
    public static Vector3 getSphereLocation(float longitude, float latitude, float radius)
    {
        latitude *= Mathf.Deg2Rad;
        // Longitude is negated, so with latitude 0, longitude 0 lands on +z at (0,0,r) and
        // longitude 90 lands on -x at (-r,0,0); latitude 90 gives (0,r,0).
        longitude *= -Mathf.Deg2Rad;

        Vector3 pos = Vector3.zero;

        // Spherical-to-Cartesian conversion with y as the polar axis; the resulting vector's
        // length always equals radius.
        pos.x = radius * Mathf.Cos(latitude) * Mathf.Sin(longitude);
        pos.y = radius * Mathf.Sin(latitude);
        pos.z = radius * Mathf.Cos(latitude) * Mathf.Cos(longitude);

        return pos;
    }

    //Высчитывает координаты точки относительно астеройда
    public static OortLocationModel GetOortLocationByPoint(Vector3 pt)
    {
        // Only the direction matters, because the point is scaled to unit length first; the radius
        // the caller used, such as 14.9 or 15, drops out.
        pt.Normalize();
        float zn = pt.y;
        float zm = Mathf.Asin(zn);
        float xn = pt.z;
        float xm = pt.x;
        // Atan2(z, x) is measured from +x, which is 90 degrees away from the zero meridian on +z.
        // Subtracting 90 below undoes both this offset and the negation in getSphereLocation:
        // (0,0,1) gives 90-90 = 0 and (-1,0,0) gives 180-90 = 90, matching the points
        // getSphereLocation produces for those longitudes.
        float longitude = Mathf.Atan2(xn, xm);
        zm = zm * Mathf.Rad2Deg;
        longitude = longitude * Mathf.Rad2Deg;
        float latitude = zm;
        longitude = normalizeLongitude(longitude - 90);
        return new OortLocationModel(longitude, latitude);
    }

    public static Vector3 getSphereLocation(IReadonlyOortLocationModel location, float radius)
    {
        return getSphereLocation(location.Longitude, location.Latitude, radius);
    }

    //На какие расстояние сдвигать объект (Координаты всех облаков в игре лежат на одной сфере)
    public static Vector3 getSphereLocation(IReadonlyOortLocationModel location)
    {
        //Где 15 - это радиус облака, и как корректировка смещения
        return getSphereLocation(location.Longitude, location.Latitude, 15f);
    }

    // With BaseLocationInfo
    [Obsolete]
    public static BaseLocationInfo GetLocationByPoint(Vector3 pt)
    {
        var location = GetOortLocationByPoint(pt);
        return new BaseLocationInfo(location.Longitude, location.Latitude);
    }

    [Obsolete]
    public static Vector3 getSphereLocation(BaseLocationInfo location, float radius)
    {
        return getSphereLocation(location.longitude, location.latitude, radius);
    }

    /// <summary>
    /// Adds or subtracts whole turns until the value lies in [-180, 180]; for example, -270 becomes
    /// 90 and 450 becomes 90.
    /// </summary>
    private static float normalizeLongitude(float longitude)
    {
        for (; longitude < -180f; longitude += 360f)
            ;

        for (; longitude > 180f; longitude -= 360f)
            ;

        return longitude;
    }

    /// <summary>
    /// Clamps rather than wraps, so 100 becomes 90; correctLocation is the method that carries the
    /// excess over the pole.
    /// </summary>
    public static float correctLatitude(float latitude)
    {
        return Mathf.Clamp(latitude, -90f, 90f);
    }

    /// <summary>
    /// Clamps, so 200 becomes 180 instead of wrapping to -160.
    /// </summary>
    public static float correctLongitude(float longitude)
    {
        return Mathf.Clamp(longitude, -180, 180);
    }

    public static BaseLocationInfo correctLocation(BaseLocationInfo location)
    {
        float correctedLongitude = location.longitude;
        float correctedLatitude = location.latitude;

        // Crossing a pole moves to the opposite meridian; example: latitude 100 becomes 80 with the
        // longitude shifted by 180.
        if (Mathf.Abs(correctedLatitude) > 90)
        {
            correctedLongitude = correctedLongitude + 180;
        }

        // Reflects a latitude past a pole back into range on the same hemisphere: 100 gives
        // 1*(180-100) = 80, and -100 gives -1*(180-100) = -80.
        correctedLatitude = Mathf.Abs(correctedLatitude) > 90 ? MathUtil.sign(correctedLatitude) * (180 - MathUtil.sign(correctedLatitude) * correctedLatitude) : correctedLatitude;
        // Removes one turn against the value's sign, so 190 becomes -170 and -190 becomes 170;
        // this also absorbs the 180 shift added above.
        correctedLongitude = Mathf.Abs(correctedLongitude) > 180 ? -MathUtil.sign(correctedLongitude) * 360 + correctedLongitude : correctedLongitude;

        return new BaseLocationInfo(correctedLongitude, correctedLatitude);
    }

    /// <summary>
    /// Values above 360 are reduced by one full turn; example: 400 gives 40.
    /// </summary>
    public static float correctAngle(float angle)
    {
        if (angle > 360)
        {
            angle = angle - 360;
        }

        // Negative input gets one turn added, so -30 becomes 330. The final Clamp pins anything
        // still outside [0, 360] to the nearer edge, so -400 becomes -40 and then 0.
        if (angle < 0)
        {
            angle = 360 + angle;
        }

        return Mathf.Clamp(angle, 0, 360);
    }

    public static float getCorrectedAngle(float angle)
    {
        // Counts whole turns toward zero, using floor for positive input and ceiling for negative,
        // so the remainder keeps the input's sign. For example, 725 is 2 turns with 5 left, and
        // -400 is -1 turn with -40 left. Results lie strictly between -360 and 360.
        int countCircle = angle >= 0 ? Mathf.FloorToInt(angle / 360) : Mathf.CeilToInt(angle / 360);
        return angle - countCircle * 360;
    }

    public static float getCorrectedHalfAngle(float angle)
    {
        angle = getCorrectedAngle(angle);
        // Folds the remainder into [-180, 180]: 270 becomes -90 and -270 becomes 90.
        angle = Mathf.Abs(angle) > 180 ? angle - 360 * MathUtil.sign(angle) : angle;
        return angle;
    }

    public static float getDistanceFor1Degree(float radius)
    {
        // Arc length of one degree along a great circle; radius 15 gives 2*pi*15/360, about 0.262.
        return 2 * Mathf.PI * radius / 360;
    }

    /// <summary>
    /// Определение расстояния между 2 локациями через формулу Хаверсина
    /// </summary>
    public static float distanceBetweenLocations(BaseLocationInfo location1, BaseLocationInfo location2, float radius)
    {
        return GeometryUtils.distanceBetweenLocations(location1.longitude, location1.latitude, location2.longitude, location2.latitude, radius);
    }

    public static float distanceBetweenLocations(IReadonlyOortLocationModel location1, IReadonlyOortLocationModel location2, float radius)
    {
        return GeometryUtils.distanceBetweenLocations(location1.Longitude, location1.Latitude, location2.Longitude, location2.Latitude, radius);
    }

    /// <summary>
    /// Haversine formula on inputs in degrees; the result is in the units of radius. Two equator
    /// points 90 degrees of longitude apart give a = sin^2(45) = 0.5 and c = 2*atan2(sqrt 0.5, sqrt
    /// 0.5) = pi/2, so radius 15 returns about 23.56.
    /// </summary>
    public static float distanceBetweenLocations(float long1Deg, float lat1Deg, float long2Deg, float lat2Deg, float radius)
    {
        float latDegDelta = Mathf.Deg2Rad * (lat2Deg - lat1Deg);
        float lonDegDelta = Mathf.Deg2Rad * (long2Deg - long1Deg);
        var lat1Rad = Mathf.Deg2Rad * lat1Deg;
        var lat2Rad = Mathf.Deg2Rad * lat2Deg;

        var a = Mathf.Sin(latDegDelta / 2) * Mathf.Sin(latDegDelta / 2) +
                Mathf.Sin(lonDegDelta / 2) *
                Mathf.Sin(lonDegDelta / 2) * Mathf.Cos(lat1Rad) * Mathf.Cos(lat2Rad);
        var c = 2 * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1 - a));
        return radius * c;
    }

    /// <summary>
    /// Определяет угол между локациями
    /// Возвращаемое значение от -180 до 180
    /// </summary>
    public static float angleBetweenLocations(BaseLocationInfo location1, BaseLocationInfo location2)
    {
        // The y and x built below are the cosine and sine parts of the initial great-circle
        // heading from location1 to location2.
        float lat1RadCos = Mathf.Cos(Mathf.Deg2Rad * location1.latitude);
        float lat2RadCos = Mathf.Cos(Mathf.Deg2Rad * location2.latitude);
        float lat1RadSin = Mathf.Sin(Mathf.Deg2Rad * location1.latitude);
        float lat2RadSin = Mathf.Sin(Mathf.Deg2Rad * location2.latitude);

        float loonDeltaRad = Mathf.Deg2Rad * (location2.longitude - location1.longitude);
        float loonDeltaCosRad = Mathf.Cos(loonDeltaRad);
        float loonDeltaSinRad = Mathf.Sin(loonDeltaRad);

        // Тут начинается заимствование у другой модели
        var y = lat1RadCos * lat2RadSin - lat1RadSin * lat2RadCos * loonDeltaCosRad;
        var x = loonDeltaSinRad * lat2RadCos;

        // Atan of -x/y only covers half a turn, so the y < 0 branch adds 180 for the other half;
        // when y is zero, -x/y is an infinity and Atan gives -90 or 90. From (0,0) to longitude
        // 10, latitude 0, y is 0 and x is positive, giving -90, which ends as 270; moving to
        // latitude 10 on the same meridian gives x = 0 and a heading of 0.
        float degreeFromTop = Mathf.Rad2Deg * Mathf.Atan(-x / y);

        if (y < 0)
        {
            degreeFromTop = degreeFromTop + 180;
        }

        // Нормализуем для отрицательных углов
        var normilizedDegreeFromTop = ((degreeFromTop + 180) % 360) - 180;

        // Converting to radians and subtracting whole turns with Floor wraps the angle into [0,
        // 360) degrees, so -90 ends as 270.
        normilizedDegreeFromTop = Mathf.Deg2Rad * normilizedDegreeFromTop;
        normilizedDegreeFromTop -= 2 * Mathf.PI * Mathf.Floor(normilizedDegreeFromTop / (2 * Mathf.PI));
        return normilizedDegreeFromTop * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Определяет координаты конечной точки по углу и расстоянию от начальной точки
    /// </summary>
    /// <returns>Координаты конечной точки</returns>
    public static BaseLocationInfo getDestinationPoint(BaseLocationInfo startPoint, float bearingInDegrees, float distance, float radius)
    {
        ///1. Преобразуем угловое расстояние в радиусах
        float latRad = Mathf.Deg2Rad * startPoint.latitude;
        float lonRad = Mathf.Deg2Rad * startPoint.longitude;
        float bearingRad = Mathf.Deg2Rad * bearingInDegrees;
        // Surface distance divided by radius gives the angular distance in radians, so distance
        // and radius must use the same units.
        float radDistance = distance / radius;

        // Spherical destination formula with the heading measured from north toward rising
        // longitude. Start (0,0), heading 90, distance 15*pi/2 and radius 15 give radDistance
        // pi/2, latitude asin(0) = 0 and longitude 0 + atan2(1, 0) = pi/2, which is 90 degrees.
        float destLatRad = Mathf.Asin(Mathf.Sin(latRad) * Mathf.Cos(radDistance) + Mathf.Cos(latRad) * Mathf.Sin(radDistance) * Mathf.Cos(bearingRad));
        float destLonRad = lonRad + Mathf.Atan2(Mathf.Sin(bearingRad) * Mathf.Sin(radDistance) * Mathf.Cos(latRad), Mathf.Cos(radDistance) - Mathf.Sin(latRad) * Mathf.Sin(destLatRad));
        // Adding 3*pi keeps the dividend positive, since destLonRad stays above -2*pi. C#'s
        // sign-keeping % therefore yields [0, 2*pi), and subtracting pi gives [-pi, pi).
        var normalizedDestLonRad = (destLonRad + 3 * Mathf.PI) % (2 * Mathf.PI) - Mathf.PI; //Отдельно нормализуем долготу, чтоб не было выходов за пределы PI / -PI

        return new BaseLocationInfo(Mathf.Rad2Deg * normalizedDestLonRad, Mathf.Rad2Deg * destLatRad);
    }

    /// <summary>
    /// Высчитывает координаты конечной точки, определённой направлением и расстоянием от стартовой точки
    /// </summary>
    /// <param name="lattitude">Широта начальной точки</param>
    /// <param name="longitude">Долгота начальной точки</param>
    /// <param name="bearingInDegrees">Угол места</param>
    /// <param name="distance">Расстояние</param>
    /// <param name="radius">Радиус</param>
    /// <param name="destLattitude">Широта конечной точки</param>
    /// <param name="destLongitude">Долгота конечной точки</param>
    public static void getDestinationPoint(float lattitude, float longitude, float bearingInDegrees, float distance, float radius, out float destLattitude, out float destLongitude)
    {
        // Vincenty's direct formula with a equal to b and f set to 0, so uSq, k2 and c below all
        // come out 0 and the computation reduces to the sphere case. The factors of 1000 on radius
        // and distance cancel in d / b.
        float a = radius * 1000f; // farness a
        float b = radius * 1000f; // farness b
        float f = 0; // planet flatness
        float d = distance * 1000f; // distance
        float alpha1 = bearingInDegrees * Mathf.Deg2Rad;// from grad -> rad

        float sinAlpha1 = Mathf.Sin(alpha1);
        float cosAlpha1 = Mathf.Cos(alpha1);

        float tanU1 = (1 - f) * Mathf.Tan(lattitude * Mathf.Deg2Rad);
        float cosU1 = 1 / Mathf.Sqrt((1 + tanU1 * tanU1));

        float sinU1 = tanU1 * cosU1;

        float sigma1 = Mathf.Atan2(tanU1, cosAlpha1);

        float sinAlpha = cosU1 * sinAlpha1;
        float sin2Alpha = 1 - sinAlpha * sinAlpha;

        float uSq = sin2Alpha * (a * a - b * b) / (b * b);

        float k1 = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
        float k2 = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));

        float dS = 0;
        float sigma, arg1, arg2;
        float cos2SigmaM = 0;
        float sinSigma = 0;
        float cosSigma = 0;


        // First estimate of the angular distance. With k2 at 0, dS stays 0, so the first pass
        // reproduces the same sigma and the loop ends at its second check; sigmaOld starts at 2*pi
        // so the first check normally passes.
        sigma = d / (b * k1);
        float sigmaOld = Mathf.PI * 2;

        while (Mathf.Abs(sigma - sigmaOld) > 1e-12)
        {
            cos2SigmaM = Mathf.Cos(2 * sigma1 + sigma);
            sinSigma = Mathf.Sin(sigma);
            cosSigma = Mathf.Cos(sigma);

            dS = k2 * sinSigma * (cos2SigmaM + k2 / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM) -
                k2 / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));


            sigmaOld = sigma;
            sigma = d / (b * k1) + dS;
        }

        arg1 = sinU1 * sinSigma - cosU1 * cosSigma * cosAlpha1;
        arg2 = (1 - f) * Mathf.Sqrt(sinAlpha * sinAlpha + arg1 * arg1);
        float alpha2 = Mathf.Atan2(sinU1 * cosSigma + cosU1 * sinSigma * cosAlpha1, arg2);
        // lambda is the change in longitude from the start point; arg3 equals it here because c
        // and f are 0.
        float lambda = Mathf.Atan2(sinSigma * sinAlpha1, cosU1 * cosSigma - sinU1 * sinSigma * cosAlpha1);
        float c = f / 16 * sin2Alpha * (4 + f * (4 - 3 * sin2Alpha));
        float arg3 = lambda - (1 - c) * f * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));

        // Same +3*pi wrap as the other overload, giving a longitude in [-pi, pi) when the start
        // longitude lies within [-180, 180].
        float rad = (longitude * Mathf.Deg2Rad + arg3 + 3 * Mathf.PI) % (2 * Mathf.PI) - Mathf.PI;

        // alpha2 holds the destination latitude in radians.
        destLattitude = alpha2 * Mathf.Rad2Deg;
        destLongitude = rad * Mathf.Rad2Deg;

    }

    /// <summary>
    /// Builds the table once; later calls stop at the null check. Each ring j starts at (0, j) and
    /// walks the six directions, stepping while the position stays inside the hex of radius j and
    /// moving on to the next direction when a step would leave it. Ring 1 yields (1,0), (1,-1),
    /// (0,-1), (-1,0), (-1,1), (0,1), so sector 6 returns to the ring's start and sector 7 is
    /// (1,1).
    /// </summary>
    private static void InitHexCachedGeometry()
    {
        if (HexShiftsByInd != null)
        {
            return;
        }

        HexShiftsByInd = new List<Vector2>();

        HexShiftsByInd.Add(new Vector2(0,0));
        for (var j = 1; j <= 10; ++j)
        {
            var prevPos = new Vector2(0, j);
            for (int i = 0; i < RadarPathVectors.Count; )
            {
                var newPos = prevPos + RadarPathVectors[i];
                // A position is inside ring j's hex when |x|, |y| and |x+y| are all at most j; the
                // epsilon margins cover float comparison of whole-number values.
                if (newPos.x > j+float.Epsilon || newPos.x < -j-float.Epsilon ||
                    newPos.y > j+float.Epsilon || newPos.y < -j-float.Epsilon ||
                    (newPos.x+newPos.y) > j+float.Epsilon || (newPos.x+newPos.y) < -j-float.Epsilon)
                {
                    i++;
                    continue;
                }
                prevPos = newPos;
                HexShiftsByInd.Add(prevPos);
            }
        }
    }

    public static Vector3 GetRadarHexCenterCoo(IReadonlyOortLocationModel asteroidLocation, int sectorInd)
    {
        // Uses radius 14.9; GetOortLocationByPoint normalizes its input, so angles read back from
        // this point do not depend on that radius.
        var asteroidCoo = getSphereLocation(asteroidLocation, 14.9f);
        if (sectorInd == 0)
        {
            return asteroidCoo;
        }

        var nearestPt = GetRadarHexCenter(asteroidCoo, sectorInd);

        return nearestPt;
    }

    /// <summary>
    /// Вычисляет центр сектора радара по его номеру
    /// </summary>
    /// <param name="asteroidLocation">Точка установки радарной устновки</param>
    /// <param name="sectorInd">Индекс сектора</param>
    /// <returns></returns>
    public static OortLocationModel GetRadarHexCenter(IReadonlyOortLocationModel asteroidLocation, int sectorInd)
    {
        if (sectorInd == 0)
        {
            // Sector 0 is the radar's own location, returned through Clone without a 3D round
            // trip.
            return asteroidLocation.Clone();
        }
        // Other sectors rotate the radar point in 3D and convert the result back to longitude and
        // latitude.
        var closestPoint = GetRadarHexCenterCoo(asteroidLocation, sectorInd);
        var nearestPt = GetOortLocationByPoint(closestPoint);

        return nearestPt;
    }

    /// <summary>
    /// Вычисляет центр сектора радара по его номеру
    /// </summary>
    /// <param name="asteroidCoo">Координаты точки установки радарной устновки</param>
    /// <param name="sectorInd">Индекс сектора</param>
    /// <returns></returns>
    private static Vector3 GetRadarHexCenter(Vector3 asteroidCoo, int sectorInd)
    {
        InitHexCachedGeometry();

        if (sectorInd == 0)
        {
            return asteroidCoo;
        }

        // The index is clamped to 0..330, so indices past the last ring reuse the last hex. A
        // negative index gets offset (0,0), which leaves the point unchanged.
        var hexOffset = HexShiftsByInd[Mathf.Clamp(sectorInd, 0, HexShiftsByInd.Count - 1)];

        // Builds two tangent axes at the radar point. xAxisVec is perpendicular to both Vector3.up
        // and the point, and yAxisVec is perpendicular to the point and xAxisVec. yAxisVec60 is
        // yAxisVec turned -60 degrees around the point and serves as the grid's second axis.
        var xAxisVec = -Vector3.Cross(Vector3.up, asteroidCoo);
        var yAxisVec = Vector3.Cross(asteroidCoo, xAxisVec).normalized;
        var yAxisVec60 = Quaternion.AngleAxis(-60, asteroidCoo) * yAxisVec;

        var closestPoint = asteroidCoo;

        // Degrees of rotation per hex step; offset (2,0) turns 2.156 degrees about yAxisVec.
        var k = 1.078f;

        // Both axes come from the unrotated point, and the rotations are applied in this order;
        // rotations about different axes do not commute, so swapping them moves the centres.
        closestPoint = Quaternion.AngleAxis(hexOffset.x * k, yAxisVec) * closestPoint;
        closestPoint = Quaternion.AngleAxis(hexOffset.y * k, yAxisVec60) * closestPoint;

        return closestPoint;
    }

    /// <summary>
    /// Вычисляет индекс сектора радара, в который попадает точка
    /// </summary>
    /// <param name="radarCenter">Координаты точки установки радарной устновки</param>
    /// <param name="targetPt"></param>
    /// <param name="hexesCount">Число секторов для проверки</param>
    /// <param name="maxDist">Максимальное расстояние поиска</param>
    /// <returns></returns>
    public static int GetClosestHexInd(IReadonlyOortLocationModel radarCenter, IReadonlyOortLocationModel targetPt, int hexesCount, float maxDist)
    {
        // A null radar gives -1, the same result as no hex within range.
        if (radarCenter == null)
        {
            return -1;
        }
        // Both points use the radius-15 overload so their squared distances are compared on one
        // sphere.
        var asteroidCoo = getSphereLocation(radarCenter);
        var targetCoo = getSphereLocation(targetPt);

        // Distances are compared squared, so maxDist 2 becomes a limit of 4; a negative maxDist
        // removes the limit.
        var curMinDist = maxDist*maxDist;
        if (maxDist < 0)
        {
            curMinDist = float.MaxValue;
        }

        int minHexInd = -1;
        for (var i = 0; i < hexesCount; ++i)
        {
            var curHexCenter = GetRadarHexCenter(asteroidCoo, i);

            var curDist = Vector3.SqrMagnitude(curHexCenter - targetCoo);
            // Strict comparison, so a hex exactly at maxDist is not taken and the lower index wins
            // ties. Only indices 0 to hexesCount-1 are scanned, and the result stays -1 if none is
            // closer than the limit.
            if (curDist < curMinDist)
            {
                curMinDist = curDist;
                minHexInd = i;
            }
        }

        return minHexInd;
    }
}
