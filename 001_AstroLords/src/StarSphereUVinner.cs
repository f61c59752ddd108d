using UnityEngine;

/// <summary>
/// Sets the material's _UVmod by camera distance, going from MaxTile at distance zero to MinTile at
/// MaxDistance. Lerp clamps, so beyond MaxDistance the value stays MinTile.
/// </summary>
public class StarSphereUVinner : MonoBehaviour {
    public GameObject Cam;
    public float MaxTile;
    public float MinTile;
    public float MaxDistance;
    public float delta;

    private void Update () {
        if (null == Cam) {
            return;
        }
        float distance = Vector3.Distance(transform.position, Cam.transform.position);
        delta = Mathf.Lerp(MaxTile, MinTile, distance/MaxDistance);

        transform.renderer.material.SetFloat("_UVmod", delta);
    }
}
