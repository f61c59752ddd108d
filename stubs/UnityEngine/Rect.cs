// Stands in for the Unity engine's Rect and Bounds: a plain stand-in, not the engine.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Rect stores its corner and size and works out max, center and the edges from them, so
    /// setting xMin or yMin moves that edge while the far edge stays put, whereas setting xMax or
    /// yMax changes only the size. Bounds stores its center and extents (half the size) and
    /// rebuilds both from two corners in SetMinMax, which Encapsulate uses to grow the box over a
    /// point or another box. Rect's Contains includes the lower edges but not the upper ones, while
    /// Bounds' Contains includes both.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        float xMinValue;
        float yMinValue;
        float widthValue;
        float heightValue;

        public Rect(float x, float y, float width, float height)
        {
            xMinValue = x;
            yMinValue = y;
            widthValue = width;
            heightValue = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public Rect(Rect source) : this(source.x, source.y, source.width, source.height) { }

        public void Set(float x, float y, float width, float height)
        {
            this = new Rect(x, y, width, height);
        }

        public float x { get { return xMinValue; } set { xMinValue = value; } }
        public float y { get { return yMinValue; } set { yMinValue = value; } }
        public float width { get { return widthValue; } set { widthValue = value; } }
        public float height { get { return heightValue; } set { heightValue = value; } }

        public Vector2 position
        {
            get { return new Vector2(xMinValue, yMinValue); }
            set { xMinValue = value.x; yMinValue = value.y; }
        }

        public Vector2 size
        {
            get { return new Vector2(widthValue, heightValue); }
            set { widthValue = value.x; heightValue = value.y; }
        }

        public Vector2 center
        {
            get { return new Vector2(xMinValue + widthValue / 2f, yMinValue + heightValue / 2f); }
            set { xMinValue = value.x - widthValue / 2f; yMinValue = value.y - heightValue / 2f; }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
            set { xMin = value.x; yMin = value.y; }
        }

        public Vector2 max
        {
            get { return new Vector2(xMax, yMax); }
            set { xMax = value.x; yMax = value.y; }
        }

        public float xMin
        {
            get { return xMinValue; }
            set { float oldMax = xMax; xMinValue = value; widthValue = oldMax - value; }
        }

        public float yMin
        {
            get { return yMinValue; }
            set { float oldMax = yMax; yMinValue = value; heightValue = oldMax - value; }
        }

        public float xMax
        {
            get { return xMinValue + widthValue; }
            set { widthValue = value - xMinValue; }
        }

        public float yMax
        {
            get { return yMinValue + heightValue; }
            set { heightValue = value - yMinValue; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point)
        {
            return Contains(new Vector2(point.x, point.y));
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Rect && this == (Rect)other;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }

    [Serializable]
    public struct Bounds
    {
        Vector3 centerValue;
        Vector3 extentsValue;

        public Bounds(Vector3 center, Vector3 size)
        {
            centerValue = center;
            extentsValue = size * 0.5f;
        }

        public Vector3 center { get { return centerValue; } set { centerValue = value; } }
        public Vector3 extents { get { return extentsValue; } set { extentsValue = value; } }

        public Vector3 size
        {
            get { return extentsValue * 2f; }
            set { extentsValue = value * 0.5f; }
        }

        public Vector3 min
        {
            get { return centerValue - extentsValue; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return centerValue + extentsValue; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extentsValue = (max - min) * 0.5f;
            centerValue = min + extentsValue;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        public bool Contains(Vector3 point)
        {
            var a = min;
            var b = max;
            return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
        }

        public static bool operator ==(Bounds a, Bounds b)
        {
            return a.center == b.center && a.extents == b.extents;
        }

        public static bool operator !=(Bounds a, Bounds b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Bounds && this == (Bounds)other;
        }

        public override int GetHashCode()
        {
            return center.GetHashCode() ^ (extents.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", centerValue, extentsValue);
        }
    }
}
