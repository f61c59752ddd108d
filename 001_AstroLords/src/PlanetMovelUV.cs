using UnityEngine;

/// <summary>
/// Animates a planet surface. It scrolls the bump and main texture offsets, with the main texture
/// at a third of the rate. It swells the scale sinusoidally by up to scalefactor around the initial
/// scale. With RotateSparks set, it spins the FireSparks child, which then has to exist.
/// </summary>
public class PlanetMovelUV : MonoBehaviour {
    private Vector3 _MyScale;
    private Vector2 UVoffset;
    public float scalefactor = 2f;
    public float speed;
    public float scaleSpeed;
    public float SparkRotSpeed = 5f;
    public bool RotateSparks;
    private float _s;
    private float _SparkRot;
    private Quaternion _SparksRotation;

    private Transform _Sparks;

    // Use this for initialization
    private void Start () {
        _MyScale = transform.localScale;
        _Sparks = transform.FindChild("FireSparks");
    }

    // Update is called once per frame
    private void Update () {
        // At speed 1 the bump offset moves 0.1 per second in u and 0.05 in v.
        UVoffset += new Vector2(Time.deltaTime*0.1f*speed, Time.deltaTime*0.05f*speed);

        renderer.material.SetTextureOffset("_BumpMap", UVoffset);
        renderer.material.SetTextureOffset("_MainTex", UVoffset/3);

        _s += Time.deltaTime*scaleSpeed;
        // One full pulse takes 2π / scaleSpeed seconds.
        var sFactor = scalefactor*Mathf.Sin(_s);
        var currScale = new Vector3(_MyScale.x + sFactor, _MyScale.y + sFactor, _MyScale.z + sFactor);

        transform.localScale = currScale;
        if (RotateSparks) {
            _SparkRot += Time.deltaTime*SparkRotSpeed;
            _Sparks.transform.rotation = Quaternion.Euler(new Vector3(0, _SparkRot, _SparkRot));
        }
    }
}
