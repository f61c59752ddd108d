// Stands in for the UI kit's texture widget: a plain stand-in that keeps the widget's texture, material
// and shader. Nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;
	[SerializeField] Shader mShader;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	/// <summary>
	/// Brings the widget up to date with its texture and material; nothing is drawn, so there is
	/// nothing to bring.
	/// </summary>
	public void Update()
	{
	}

	/// <summary>
	/// The shader set on the widget, else its material's.
	/// </summary>
	public Shader shader
	{
		get
		{
			if (mShader != null) return mShader;
			return mMat != null ? mMat.shader : null;
		}
		set { mShader = value; }
	}
}
