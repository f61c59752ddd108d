using UnityEngine;

/// <summary>
/// Stacks background cameras under this one. This camera clears only depth. A child StarCam one
/// depth below the main camera draws only StarfieldLayer. A child SkyboxCamera two below draws
/// nothing but its skybox, since its culling mask is zero. At quality index above zero, a starfield
/// prefab is spawned and scaled to the screen. Its materials get offsets from the camera rotation
/// every frame.
/// </summary>
public class StarfieldCamera1 : MonoBehaviour {
    private const float FieldDist = 0f;

    public LayerMask AllLayers;
    public LayerMask StarfieldLayer;

    public Transform FieldPrefab;

    private GameObject _starCam;
    private Transform _starfield;

    private float _lastHeight;

    private Vector3 _fieldPos;
    private Vector2 _lastScreenSize;
    public Material SkyboxMat;
    private GameObject _skyboxCamera;
    private Component _skb;

    public float Layer1Distance = 2500.0f;
    public float Layer2Distance = 2500.0f;

    private void Start () {
        camera.clearFlags = CameraClearFlags.Depth;
        camera.cullingMask = AllLayers;

        _starCam = new GameObject("StarCam");
        _starCam.transform.parent = transform;
        _starCam.transform.position = transform.position;
        _starCam.transform.rotation = transform.rotation;
        _starCam.AddComponent("Camera");
        _starCam.camera.farClipPlane = 1500;
        // Depths come from Camera.main at Start. Later changes to the main camera's depth are not
        // followed.
        _starCam.camera.depth = Camera.main.depth - 1;
        _starCam.camera.cullingMask = StarfieldLayer;
        _starCam.camera.clearFlags = CameraClearFlags.Depth;


        _skyboxCamera = new GameObject("SkyboxCamera");
        _skyboxCamera.transform.parent = transform;
        _skyboxCamera.transform.position = transform.position;
        _skyboxCamera.transform.rotation = transform.rotation;
        _skyboxCamera.AddComponent("Camera");
        _skyboxCamera.camera.depth = Camera.main.depth - 2;
        _skyboxCamera.AddComponent("Skybox");
        _skyboxCamera.camera.cullingMask = 0;
        _skyboxCamera.GetComponent<Skybox>().material = SkyboxMat;

        _fieldPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        // Below quality index 1 no starfield exists, and the starfield steps in Update and
        // UpdateSize are skipped.
        if (QualityResourcesController.GetCurrResourceQualityInd() > 0) {
            _starfield = ClassUtils.Instantiate(FieldPrefab, _fieldPos, Quaternion.identity, false) as Transform;
            foreach (Transform o in _starfield) {
                o.gameObject.layer = 13;
            }

            if (!_starfield) {
                Debug.LogWarning("Strarfield is not set");
            }
        }
    }

    private void Update () {
        // _lastHeight starts at zero, so the first Update always sets StarCam's orthographic size
        // to half the screen height.
        if (_lastHeight != Screen.height) {
            _lastHeight = Screen.height;
            _starCam.camera.orthographicSize = _lastHeight/2;
        }

        if (Screen.width != _lastScreenSize.x || Screen.height != _lastScreenSize.y) {
            UpdateSize();
        }

        if (_starfield != null) {
            foreach (Transform star in _starfield) {
                // The offset uses the x component of the rotation quaternion, not an angle in
                // degrees, times the layer distance plus 2.
                star.renderer.material.SetVector("_layer1Ofset",
                    new Vector4(2.0f + transform.rotation.x*Layer1Distance, 0, 0, 0));
                star.renderer.material.SetVector("_layer2Ofset",
                    new Vector4(2.0f + transform.rotation.x*Layer2Distance, 0, 0, 0));
            }
        }
    }

    private void UpdateSize () {
        _lastScreenSize.x = Screen.width;
        _lastScreenSize.y = Screen.height;

        if (_starfield != null) {
            // Scales the starfield to half the larger screen side. For a 1920 by 1080 screen, the
            // scale is 960 on each axis.
            float starSize = Mathf.Max(_lastScreenSize.x, _lastScreenSize.y);
            _starfield.transform.localScale = new Vector3(starSize/2, starSize/2, starSize/2);
        }
    }
}
