/*
 * Shows a prefab as a live 3D image in this object's UITexture. Each Show first calls Hide, which
 * destroys any camera from an earlier Show. It then activates the object, takes the UITexture's
 * texture as a RenderTexture, creates a fresh camera from _cameraPrefab and passes it the prefab,
 * layer and texture. Hide destroys the camera and deactivates the object.
 */
using UnityEngine;

public class RenderedObjectTexture : MonoBehaviour
{
    [SerializeField]
    private string _uniqueLayerName;

    [SerializeField]
    private RenderObjectCamera _cameraPrefab;

    private RenderObjectCamera _cameraObj;

    public bool IsShown
    {
        get;
        private set;
    }

    private RenderTexture _texture;

    private void InitShowing()
    {
        Hide();

        gameObject.SetActive(true);
        var renderTexture = GetComponent<UITexture>();
        // If mainTexture is not a RenderTexture, the cast gives null and the camera gets no target
        // texture.
        _texture = renderTexture.mainTexture as RenderTexture;
        _cameraObj = ClassUtils.Instantiate(_cameraPrefab) as RenderObjectCamera;

        IsShown = true;
    }

    public void Show(Transform prefab)
    {
        InitShowing();
        _cameraObj.Init(prefab, _uniqueLayerName, _texture, 1);
    }

	public void Show(Transform prefab, float scale)
	{
		InitShowing();
		_cameraObj.Init(prefab, _uniqueLayerName, _texture, scale);
	}

    public void Show(Transform prefab, Transform secondPrefab)
    {
        InitShowing();

        // The camera prefab must be a RenderTwoObjectsCamera. If not, this logs and returns after
        // InitShowing has already run.
        var camera = _cameraObj as RenderTwoObjectsCamera;
        if (camera == null)
        {
            Debug.LogError("Cant show 2 objects, attach RenderTwoObjectsCamera instead of RenderObjectCamera");
            return;
        }

        camera.Init(prefab, secondPrefab, _uniqueLayerName, _texture);
    }

    public void Hide()
    {
        if (_cameraObj != null)
        {
            // Unity destroys the object at the end of the frame, not at once.
            GameObject.Destroy((_cameraObj.gameObject));
        }

        IsShown = false;
        gameObject.SetActive(false);
    }
}
