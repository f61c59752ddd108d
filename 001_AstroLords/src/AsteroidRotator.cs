/*
 * Spins the object about its own axes at per-axis speeds, only while its renderer is visible to
 * some camera.
 */
using UnityEngine;

public class AsteroidRotator : MonoBehaviour
{
    public float xRotationSpeed = 1f;

    public float yRotationSpeed = 1f;

    public float zRotationSpeed = 1f;

    private void Update()
    {
        if (renderer.isVisible)
        {
            // Scaling by deltaTime makes each speed degrees per second: 1 turns one degree each
            // second.
            transform.Rotate(this.xRotationSpeed * Time.deltaTime,
                this.yRotationSpeed * Time.deltaTime,
                this.zRotationSpeed * Time.deltaTime,
                Space.Self);
        }
    }
}
