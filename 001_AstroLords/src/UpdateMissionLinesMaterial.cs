/*
 * Gives its UITexture a private copy of the material with _Speed set, then every frame, including
 * in edit mode, sets _Tile to the width-to-height scale ratio, never below 1.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class UpdateMissionLinesMaterial : MonoBehaviour
{
    public float Speed;

    private float _scaleX;
    private float _scaleY;
    private float _TileX;

    private UITexture _MyTexture;
    private Material _MyMaterial;

    // Use this for initialization
    void Start ()
    {
        // Height is read only once, so later height changes do not affect the tiling.
        _scaleY = transform.localScale.y;
        _MyTexture = GetComponent<UITexture>();
        _MyMaterial = _MyTexture.material;
        _MyTexture.material = new Material(_MyMaterial);
		_MyTexture.material.SetFloat("_Speed",Speed);
		_MyMaterial = _MyTexture.material;
    }

	// Update is called once per frame
    void Update ()
	{
		_scaleX = this.transform.localScale.x;
		// A scale of 0.5 by 1 gives a tile of 1, while 3 by 1.5 gives 2.
		if(_scaleX/_scaleY < 1)
        {
			_TileX = 1f;    
		}
        else
        {
			_TileX = _scaleX/_scaleY;
		
		}
		
		_MyMaterial.SetFloat("_Tile",_TileX);

    }
}
