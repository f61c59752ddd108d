/*
 * Rotates a cubemap by writing a rotation matrix into the renderer's shared material each frame.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class CubemapRotator : MonoBehaviour
{
    [SerializeField] private Vector3 _rotationSpeed = Vector3.one * 50;

    private Material _cachedSharedMaterial;

    private void Start()
    {
        _cachedSharedMaterial = renderer.sharedMaterial;
    }

    private void Update()
    {
        // The angle is time multiplied by speed in degrees: at the default 50 per axis, 2 s gives
        // 100° on each axis.
        Quaternion rotation = Quaternion.Euler(Time.time*_rotationSpeed);
        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
        // Setting the matrix on the shared material affects every renderer that uses that
        // material.
        _cachedSharedMaterial.SetMatrix("_cubemapRotation", matrix);
    }
}
