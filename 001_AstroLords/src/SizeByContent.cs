/*
 * Sets _sizeDest's scale to the widget bounds of _sizeSource plus _sizeShift, on enable or when
 * ResizeNow is set. In the editor it resizes at once; while playing it waits _delayAfterEnable
 * seconds, or one frame when that is zero or less.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SizeByContent : MonoBehaviour
{
	[SerializeField]
	private Transform _sizeSource;
	[SerializeField]
	private Transform _sizeDest;
	[SerializeField]
	private Vector2 _sizeShift;
	[SerializeField]
	private float _delayAfterEnable;

	public bool ResizeNow;

	void OnEnable()
	{
		StartResize();
	}

	void Update()
	{
		if (ResizeNow)
		{
			ResizeNow = false;
			StartResize();
		}
	}

	public void StartResize()
	{
		if (!Application.isPlaying)
			Resize();
		else
		{
			if (_delayAfterEnable > 0)
				MonoBehaviourInstance.ExecuteAfterDelay(_delayAfterEnable, () => Resize());
			else
				MonoBehaviourInstance.ExecuteAtNextFrame(Resize);
		}
	}

	void Resize()
	{
		// The check is repeated here because a delayed call may run after the component was
		// disabled or a reference cleared.
		if (_sizeSource == null || _sizeDest == null || !enabled)
			return;
		var originalBounds = NGUIMath.CalculateRelativeWidgetBounds(_sizeSource);
		_sizeDest.localScale = new Vector3(originalBounds.size.x + _sizeShift.x, originalBounds.size.y + _sizeShift.y, 1);
	}
}
