/*
 * Scrolls a dot pattern across a material on every physics step, using the width-to-height scale
 * ratio as both the tiling and the scroll speed. The material comes from a UITexture if one is
 * present, otherwise from the renderer.
 */
using UnityEngine;

public class TileUpdate : MonoBehaviour 
{
	public float speed;
	public Texture DotMask;
	public Texture Back; 

	
	private float _scaleX;
	private float _scaleY;
	private float _Scale;
	private float _Time;
	private float _DotPos;
	
	private UITexture _MyTexture;
	private Material _MyMaterial;
	private Material _MyMat;

    private Camera mCam;

	// Use this for initialization
	void Start ()
	{
		_MyTexture = GetComponent<UITexture>();
		if(_MyTexture)
		{
			_MyMat = _MyTexture.material;			
		}
		else
		{
			_MyMat = this.transform.renderer.material;
		    mCam = Camera.main;
		}
    }
	
	void FixedUpdate () 
	{
		_scaleX = this.transform.localScale.x;
		_scaleY = this.transform.localScale.y;
		_Scale = _scaleX/_scaleY;
		speed = _Scale;
		_Time = Time.fixedDeltaTime*speed;
		_DotPos += _Time;
		
		_MyMat.SetFloat("_NoiseTileX",_Scale);
		_MyMat.SetFloat("_DotTileX",_Scale);
		_MyMat.SetFloat("_Offset",_DotPos);
		_MyMat.SetFloat("_DotTile",_Scale);
		
		
		// With a scale of 4 by 2 the ratio is 2, so the offset grows by 2 times fixedDeltaTime per
		// step and, once past 2, wraps to -2.
		if(_DotPos > _Scale)
		{
			_DotPos = _Scale *-1;
		}
	}
}
