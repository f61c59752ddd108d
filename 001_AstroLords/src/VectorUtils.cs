/*
 * Static helpers that scale and multiply Unity vectors, measure 2D angles, convert world points
 * into a transform's local space, and parse vectors from text such as {1, 2, 3}.
 */
using UnityEngine;

public class VectorUtils {
	
	public VectorUtils ()
	{
	}
	
	// Scale vector by value
	public static Vector3 scaleVector(Vector3 vector, float scaleFactor)
    {
        return new Vector3 (vector.x * scaleFactor, vector.y * scaleFactor, vector.z * scaleFactor);
    }
	
	public static Vector2 scaleVector(Vector2 vector, float scaleFactor)
    {
        return new Vector2 (vector.x * scaleFactor, vector.y * scaleFactor);
    }
	
	// Get angle between v1 & v2 in 2D
	public static float angle(Vector3 vector1, Vector3 vector2)
    {
        // Takes the direction from vector1 to vector2 and returns its angle in the XY plane, in
        // degrees from -180 to 180, measured from +x. From (0,0,0) to (1,1,0) gives 45. Z changes
        // only the normalising length, not the result.
        vector1 = vector2 - vector1;
        vector1.Normalize();
	    return Mathf.Atan2(vector1.y, vector1.x) * Mathf.Rad2Deg;
    }
	
	// Mul 2 vectors
	public static Vector3 mulVectors(Vector3 vector1, Vector3 vector2)
    {
        return new Vector3(vector1.x * vector2.x, vector1.y * vector2.y, vector1.z * vector2.z);
    }
	
	public static float normAngle(Vector3 vector1, Vector3 vector2)
    {
        // The Vector3 arguments convert implicitly to Vector2, dropping z, and the result is the
        // unsigned angle from 0 to 180.
        return Vector2.Angle(vector1, vector2);
    }
	
	// Cast Vector3 to Vector2
	public static Vector2 getVector2(Vector3 result)
    {
        return new Vector2(result.x, result.y);
    }

    private static string prepareStringForVector(string strVector)
    {
        // Removes every brace and space, so "{1, 2, 3}" becomes 1,2,3, ready for splitting on
        // commas.
        strVector = string.Join(string.Empty, strVector.Split('}'));
        strVector = string.Join(string.Empty, strVector.Split('{'));
        strVector = string.Join(string.Empty, strVector.Split(' '));

        return strVector;
    }

    public static Vector3 worldToLocalWithoutRotation(Transform local, Vector3 position)
    {
        var v = local.localEulerAngles;
        // Zeroing the local rotation before reading worldToLocalMatrix gives a conversion that
        // keeps position, scale and parent transforms but ignores this object's own rotation. The
        // angles are restored straight after.
        local.localEulerAngles = Vector3.zero;

        position = local.worldToLocalMatrix.MultiplyPoint3x4(position);
        local.localEulerAngles = v;

        return position;
    }

    public static Vector3 worldToLocal(Transform local, Vector3 position)
    {
        position = local.worldToLocalMatrix.MultiplyPoint3x4(position);
        return position;
    }

    public static Vector3 moveByX(Vector3 position, float x)
    {
        position.x += x;
        return position;
    }
    
    public static Vector3 moveToX(Vector3 position, float x)
    {
        position.x = x;
        return position;
    }

    public static Vector2 parseVector2(string strVector)
    {
        strVector = prepareStringForVector(strVector);

        var vectorValues = strVector.Split(',');
        // Fewer than two parts give Vector2.zero and extra parts are ignored; a part that is not a
        // number makes float.Parse throw.
        if (vectorValues.Length < 2)
            return Vector2.zero;
        
        return new Vector2(float.Parse(vectorValues[0]), float.Parse(vectorValues[1]));
    }

    public static Vector3 parseVector3(string strVector)
    {
        strVector = prepareStringForVector(strVector);

        var vectorValues = strVector.Split(',');
        if (vectorValues.Length < 3)
            return Vector3.zero;

        return new Vector3(float.Parse(vectorValues[0]), float.Parse(vectorValues[1]), float.Parse(vectorValues[2]));
    }

    public static Vector3 tryToParseVector3(string strVector)
    {
        strVector = prepareStringForVector(strVector);

        var vectorValues = strVector.Split(',');
        if (vectorValues.Length < 2)
            return Vector3.zero;

        // Unlike parseVector3, two parts are accepted here, with z set to 0.
        if (vectorValues.Length < 3)
            return new Vector3(float.Parse(vectorValues[0]), float.Parse(vectorValues[1]), 0);

        return new Vector3(float.Parse(vectorValues[0]), float.Parse(vectorValues[1]), float.Parse(vectorValues[2]));
    }
}
