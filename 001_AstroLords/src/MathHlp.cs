/*
 * Geometry and numeric helpers for Unity vectors and plain numbers. RayHalfCircleIntersection
 * finds the nearest hit of a segment against a half circle, using StretchesIntersection for the
 * flat diameter and a projection test for the curved edge. RaySphereIntersection builds a
 * quadratic in the ray parameter and hands it to SolveSquareEquation. The rest are independent
 * rotation, min, max, clamp, sign and rounding helpers.
 */
using UnityEngine;

public class MathHlp
{
    public static bool RayHalfCircleIntersection(Vector2 rayStart, Vector2 rayEnd, Vector2 pt1, Vector2 pt2, float radius, Vector2 halfCircleForward, out Vector2 intersection)
    {
        // Starting at rayEnd means only hits closer to rayStart than the segment's end can replace
        // it.
        intersection = rayEnd;
        Vector2 point;
        bool exists;
        StretchesIntersection(pt1, pt2, rayStart, rayEnd, out point, out exists);
        if ((exists) && (Vector2.SqrMagnitude(rayStart - intersection) > Vector2.SqrMagnitude(rayStart - point)))
            intersection = point;

        Vector2 center = (pt1 + pt2) * 0.5f;

        // Projects the centre onto the ray's line to get the foot of the perpendicular; the
        // Vector3 detour is needed because Project is defined on Vector3.
        Vector2 nearestToCenter = Vector3.Project(center - rayStart, rayEnd - rayStart) + (Vector3)rayStart;
        // Squared half-chord length: with radius 2 and the foot 1 unit from the centre, discr is 3
        // and delta is about 1.73.
        float discr = radius * radius - (nearestToCenter - center).sqrMagnitude;
        bool halfCircleExists = discr >= 0;
        if (halfCircleExists)
        {
            float delta = Mathf.Sqrt(discr);
            Vector2 antiDir = (rayStart - rayEnd).normalized;
            // Steps back from the foot toward rayStart, so only the chord end nearer the start is
            // considered.
            Vector2 nextPoint = antiDir * delta + nearestToCenter;
            if ((Vector2.SqrMagnitude(rayStart - intersection) > Vector2.SqrMagnitude(rayStart - nextPoint))
                && (Vector2.Dot(nextPoint - center, halfCircleForward) > 0))
                intersection = nextPoint;
            // True whenever the line passes within radius of the centre, even if intersection
            // stays at rayEnd.
            return true;
        }
        return exists;
    }

    private static void StretchesIntersection(Vector2 pt1, Vector2 pt2, Vector2 pt3, Vector2 pt4, out Vector2 stretchesIntersection, out bool stretchesIntetrsectionExists)
    {
        // Solves pt1 + t1(pt2 - pt1) = pt3 + t2(pt4 - pt3); parallel segments give a zero denom,
        // and the resulting infinite or NaN parameters fail the [0, 1] range tests.
        float denom = (pt2.x - pt1.x) * (pt4.y - pt3.y) - (pt2.y - pt1.y) * (pt4.x - pt3.x);
        float t1 = ((pt3.x - pt1.x) * (pt4.y - pt3.y) - (pt3.y - pt1.y) * (pt4.x - pt3.x)) / denom;
        if (!((t1 >= 0) && (t1 <= 1)))
        {
            stretchesIntersection = Vector2.zero;
            stretchesIntetrsectionExists = false;
            return;
        }
        float t2 = ((pt3.x - pt1.x) * (pt2.y - pt1.y) - (pt3.y - pt1.y) * (pt2.x - pt1.x)) / denom;
        if (!((t2 >= 0) && (t2 <= 1)))
        {
            stretchesIntersection = Vector2.zero;
            stretchesIntetrsectionExists = false;
            return;
        }
        // Both parameters lie in [0, 1], so the point lies on both segments.
        stretchesIntersection = (pt4 - pt3) * t2 + pt3;
        stretchesIntetrsectionExists = true;
    }

    public static Vector2 Rotate90(Vector2 vec)
    {
        // Counterclockwise quarter turn: (1, 0) becomes (0, 1).
        return new Vector2(-vec.y, vec.x);
    }

    public static Vector2 Rotate(float degrees, Vector2 vec)
    {
        // Converts degrees to radians (pi/180); positive angles rotate counterclockwise.
        float d = 0.017453292f * degrees;
        float cos = Mathf.Cos(d);
        float sin = Mathf.Sin(d);
        return new Vector2(vec.x * cos - vec.y * sin, vec.x * sin + vec.y * cos);
    }

    public static long Max(long p1, long p2)
    {
        return p1 > p2 ? p1 : p2;
    }

    public static double Max(double p1, double p2)
    {
        return p1 > p2 ? p1 : p2;
    }

    public static double Min(double p1, double p2)
    {
        return p1 < p2 ? p1 : p2;
    }

    // (min and max including)
    public static long Clamp(long val, long min, long max)
    {
        // If min exceeds max, the first test wins and min is returned.
        return val <= min ? min : val >= max ? max : val;
    }

    public static double Clamp(double val, double min, double max)
    {
        return val <= min ? min : val >= max ? max : val;
    }

    public static int Sign(int i)
    {
        if (i == 0)
            return 0;
        else if (i < 0)
            return -1;
        return 1;
    }

    public static int Sign(long i)
    {
        if (i == 0L)
            return 0;
        else if (i < 0L)
            return -1;
        return 1;
    }

    public static bool RaySphereIntersection(Vector3 origin, Vector3 dir, Vector3 center, float r, out Vector3 closeIntersection, out Vector3 farIntersection)
    {
        Vector3 shiftCoords = center - origin;

        // Coefficients of |dir·t - shift|^2 = r^2, so the roots are distances along dir measured
        // in units of dir's length.
        float a1 = dir.x*dir.x + dir.y*dir.y + dir.z*dir.z;
        float b1 = -2*shiftCoords.x*dir.x - 2*shiftCoords.y*dir.y - 2*shiftCoords.z*dir.z;
        float c1 = shiftCoords.x*shiftCoords.x + shiftCoords.y*shiftCoords.y + shiftCoords.z*shiftCoords.z - r*r;

        float root1, root2;
        bool intersection = SolveSquareEquation(a1, b1, c1, out root1, out root2);

        // Computed even with no hit, giving origin - dir from the -1 roots; negative roots, behind
        // the origin, are not filtered.
        closeIntersection = origin + dir*root1;
        farIntersection = origin + dir*root2;
        return intersection;
    }

    public static bool SolveSquareEquation(float a, float b, float c, out float root1, out float root2)
    {
        float discriminant = b*b - 4*a*c;
        float sqrtDiscriminant = Mathf.Sqrt(discriminant);
        // A negative discriminant gives a NaN square root, meaning no real roots.
        if (float.IsNaN(sqrtDiscriminant))
        {
            root1 = -1;
            root2 = -1;
            return false;
        }
        // With a > 0, root1 is the smaller root, the closer intersection.
        root1 = (-b - sqrtDiscriminant)/(2*a);
        root2 = (-b + sqrtDiscriminant)/(2*a);
        return true;
    }

    public static int RoundToInt(double p)
    {
        int i = (int)p;
        // 2.6 gives 3, while an exact half such as 2.5 gives 2.
        return p - i > 0.5 ? i + 1 : i;
    }

    public static double Floor(double p)
    {
        // Truncates toward zero via the cast, e.g. 2.7 gives 2.0.
        return (long)p;
    }
}
