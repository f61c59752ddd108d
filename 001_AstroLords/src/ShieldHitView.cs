using UnityEngine;

/// <summary>
/// A flash on a ship's shield where a shot hit it; it takes the shield's colour and goes back to
/// the pool by its timeout, or at once through Destroy.
/// </summary>
public class ShieldHitView : TimeoutPoolItemDestructor
{
	[SerializeField]
	private Renderer _renderer;

	public void Play(Color color)
	{
		if (_renderer != null)
		{
			_renderer.material.SetColor("_Color", color);
		}
	}

	public void Destroy()
	{
		Pool.Instance.Push(this);
	}
}
