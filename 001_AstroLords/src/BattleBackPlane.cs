/*
 * Keeps a backdrop quad pinned just beyond the battle camera's near clip plane and sized to fill
 * the view there. It also drives three material inputs each frame. A one-second fade of
 * "_Distortion" runs from 1 to 0. The plane is resized when the field of view changes, and the
 * camera's x/y goes to "_CamPos" for parallax whenever the camera moves. Awake must run before any
 * Update, since it fetches the camera and material that later steps use.
 */
using UnityEngine;
using Battle;

public class BattleBackPlane : MonoBehaviour
{
    private GameObject _backPlane;
    private Camera _cam;
    /// <summary>
    /// Starts at 0, so the first Update normally differs from the camera's FOV and triggers
    /// updateSize once.
    /// </summary>
    private float _cachedFOV;
    
    private float _curFOV;
    
    private Vector2 _cachedCameraPos;
    private Vector2 _currPos;
    
    private Material _myMat;
    private float _distortUV;

    private float _nearClipForCotangents;
    private float _height;
    
    void Awake()
    {
        _cam = BattleView.Instance.BattleCamera;
        _backPlane = gameObject;

        _cachedCameraPos = new Vector2(_cam.transform.position.x, _cam.transform.position.y);
        
        // Fade counter in seconds: 1 means full distortion, and at 0 or below the fade stops.
        _distortUV = 1.0f;
  
        //set size
        float myDist = _cam.nearClipPlane + 0.01f;
        // This offset uses the camera's forward direction as it is now, in Awake, and LateUpdate
        // reuses it every frame.
        _toCameraNearClipPlane = _cam.transform.forward * myDist;
        // Frustum height at distance d is 2·tan(fov/2)·d. For example, fov 60 and near 0.3 give d
        // = 0.31 and a height of about 0.358.
        float height = Mathf.Tan(_cam.fov * Mathf.Deg2Rad * 0.5f) * myDist * 2.0f;
        _backPlane.transform.localScale = new Vector3(height * ((float)Screen.width / Screen.height), height, 1.0f);
        _myMat = _backPlane.renderer.sharedMaterial;
    }
    
    void Update()
    {
        if (_distortUV > 0.0f)
        {
            updateUVdistort(Time.deltaTime);
        }

        _curFOV = _cam.fieldOfView;
        if (_curFOV != _cachedFOV)
        {
            updateSize();
        }

        _currPos = new Vector2(_cam.transform.position.x, _cam.transform.position.y);

        // Parallax is pushed only on movement. The cache starts at the Awake position, so nothing
        // is sent until the camera first moves.
        if (_currPos != _cachedCameraPos)
        {
            updateParallax();
        }
    }


    private Vector3 _toCameraNearClipPlane;
    /// <summary>
    /// Runs after all Updates, so the plane follows wherever the camera ended up this frame.
    /// </summary>
    void LateUpdate()
    {
        // correct position
        _backPlane.transform.position = _cam.transform.position + _toCameraNearClipPlane;
    }

    void updateSize()
    {
        _cachedFOV = _cam.fieldOfView;
        if (Application.isEditor)
        {
            float nearClipForCotangents = _cam.nearClipPlane + 0.01f;
            float height = Mathf.Tan(_cam.fov * Mathf.Deg2Rad * 0.5f) * nearClipForCotangents * 2.0f;
            _backPlane.transform.localScale = new Vector3(height * _cam.aspect, height * _cam.aspect, 1.0f);
        }

        if (!Application.isEditor)
        {
            _nearClipForCotangents = _cam.nearClipPlane + 0.01f;
            _height = Mathf.Tan(_cam.fov * Mathf.Deg2Rad * 0.5f) * _nearClipForCotangents * 2.0f;
            _backPlane.transform.localScale = new Vector3(_height * _cam.aspect, _height * _cam.aspect, 1.0f);
        }
    }
    
    
    /// <summary>
    /// For example, 0.02 left minus a 0.05 frame gives -0.03, which is clamped to 0 and written.
    /// Update then stops calling this.
    /// </summary>
    void updateUVdistort(float time)
    {
        _distortUV -= time;
        float distNormed = Mathf.Clamp01(_distortUV);
        _myMat.SetFloat("_Distortion", distNormed);
    }
    
    void updateParallax()
    {
        _myMat.SetVector("_CamPos",
            new Vector4(_cam.transform.position.x,
                        _cam.transform.position.y, 0, 0));

        // Refreshing the cache here keeps Update from re-sending the same position next frame.
        _cachedCameraPos = new Vector2(_cam.transform.position.x, _cam.transform.position.y);
    }
}
