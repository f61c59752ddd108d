// Stands in for the Unity engine's physics queries: a plain stand-in, not the engine.
// Rays meet the world bounds of the enabled colliders of active objects; nothing moves or collides.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const int DefaultRaycastLayers = -5;

        static bool Cast(Ray ray, float distance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool got = false;
            foreach (Collider c in PlayerLoop.FindObjects(typeof(Collider), false))
            {
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                RaycastHit h;
                if (c.Raycast(ray, out h, distance) && (!got || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    got = true;
                }
            }
            return got;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray, Mathf.Infinity, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Cast(ray, distance, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Cast(ray, distance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, float distance)
        {
            RaycastHit h;
            return Cast(ray, distance, DefaultRaycastLayers, out h);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Cast(new Ray(origin, direction), distance, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end)
        {
            RaycastHit h;
            return Cast(new Ray(start, end - start), Vector3.Distance(start, end), DefaultRaycastLayers, out h);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            return Cast(new Ray(start, end - start), Vector3.Distance(start, end), DefaultRaycastLayers, out hitInfo);
        }
    }

    public struct Ray
    {
        Vector3 from;
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            from = origin;
            dir = direction.normalized;
        }

        public Vector3 origin
        {
            get { return from; }
            set { from = value; }
        }

        public Vector3 direction
        {
            get { return dir; }
            set { dir = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return from + dir * distance;
        }

        public override string ToString()
        {
            return "Origin: " + from + ", Dir: " + dir;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        /// <summary>
        /// This always gives the collider's transform. Unity gives the transform of the hit
        /// collider's rigidbody when it has one, and the collider's own transform only when it has
        /// none.
        /// </summary>
        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public struct LayerMask
    {
        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask m)
        {
            return m.mask;
        }

        public static implicit operator LayerMask(int i)
        {
            return new LayerMask { mask = i };
        }

        // The engine's built-in layers, then the project's own from 8 (their numbers are this stand-in's choice).
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "GUI", "3d GUI", "GUIAnim", "OortSphere", "glow outline" };

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(names, layerName);
        }
    }
}
