using UnityEngine;

/// <summary>
/// Switches the particle start size by camera distance. Below NearDist it uses NearSize. Between
/// NearDist and FarDist it uses the midpoint of FarSize and NearSize, for example 0.7 for 1 and
/// 0.4. Beyond FarDist it restores the size captured at Start. At exactly NearDist or FarDist the
/// size is left unchanged.
/// </summary>
public class oort_particles : MonoBehaviour {
    public GameObject Cam;
    public float FarSize = 1.0f;
    public float NearSize;
    public float NearDist = 6.0f;
    public float FarDist = 8.0f;
    private float _InitSize;
    private float _InitCount;
    private float _CamDistance;
    private float _CacheSize;
    private bool _updateSize;

    public bool showCAMdistance;

    // Use this for initialization
    private void Start () {
        _InitSize = particleSystem.startSize;
        _updateSize = true;
        _CacheSize = particleSystem.startSize;
    }

    // Update is called once per frame
    private void Update () {
        // Cam has to be assigned.
        _CamDistance = Vector3.Distance(transform.position, Cam.transform.position);

        if (showCAMdistance) {
            Debug.Log("CAM DISTANCE = " + _CamDistance);
        }

        // This check comes before the new size is chosen, so the one-second re-simulation runs on
        // the frame after a size change.
        if (_CacheSize != particleSystem.startSize) {
            particleSystem.Simulate(1f);
            _CacheSize = particleSystem.startSize;
        }

        if (_CamDistance < FarDist & _CamDistance > NearDist) {
            particleSystem.startSize = (FarSize + NearSize)/2f;
        }

        if (_CamDistance < NearDist) {
            particleSystem.startSize = NearSize;
        }

        if (_CamDistance > FarDist) {
            particleSystem.startSize = _InitSize;
        }
    }
}
