/*
 * Renders one instantiated prefab into a RenderTexture with a camera, and an optional light,
 * limited to one named layer. The pivot spins about its own up axis. Init keeps the object
 * inactive while it sets the texture, creates the prefab under the pivot with a reset pose and
 * moves it onto the layer.
 */
using UnityEngine;

public class RenderObjectCamera : MonoBehaviour {
    [SerializeField] private Transform _objectPivot;
	[SerializeField] private Light _light;
    [SerializeField] private float _rotationSpeed;

    [SerializeField] private Camera _camera;
    private Transform _obj;

    private void Awake()
    {
        // Falls back to a Camera on the same object when none is assigned.
        if (_camera == null)
        {
            _camera = GetComponent<Camera>();
        }
    }

    public void Init(Transform objectPrefab, string layerName, RenderTexture texture, float scale)
    {
        gameObject.SetActive(false);

		_camera.targetTexture = texture;

		_obj = ClassUtils.Instantiate(objectPrefab) as Transform;
        _obj.parent = _objectPivot;
        _obj.localPosition = Vector3.zero;
		_obj.localScale = Vector3.one*scale;
        _obj.localRotation = Quaternion.identity;

        SetLayerRecursively(_obj.gameObject, LayerMask.NameToLayer(layerName));
        // Shifting 1 by the layer index gives a one-layer mask; layer 8 gives 256. An unknown name
        // returns -1, and because C# uses only the low five bits of an int shift count, 1 << -1
        // selects layer 31.
        _camera.cullingMask = 1 << LayerMask.NameToLayer(layerName);
		if(_light != null)
		{
			_light.cullingMask = 1 << LayerMask.NameToLayer(layerName);
		}

        gameObject.SetActive(true);
    }

    public static void SetLayerRecursively(GameObject go,    int layerNumber) {
        go.layer = layerNumber;
        foreach (Transform child in go.GetComponentsInChildren<Transform>(true)) {
            child.gameObject.layer = layerNumber;
        }
    }

    void Start ()
    {
       
    }
	
	void Update () {
        UpdateRotating();
    }

    private void UpdateRotating()
    {
        // Speeds at or below 0.01 degrees per second, and all negative speeds, leave the pivot
        // still.
        if (_rotationSpeed > 0.01f)
        {
            _objectPivot.RotateAround(_objectPivot.position, _objectPivot.up, _rotationSpeed * Time.deltaTime);
        }
    }
}
