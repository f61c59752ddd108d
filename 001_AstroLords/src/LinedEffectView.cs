using System.Collections.Generic;
using UnityEngine;

public class LinedEffectView : PoolItemWithAftereffect
{
	[SerializeField]
	private List<LineRenderer> _linesFromStartToEnd;

	[SerializeField]
	private List<Transform> _meshesFromStartToEnd;

	[SerializeField]
	private List<LineRendererTweener> _lineTweenersFromStartToEnd;

	[SerializeField]
	private List<GameObject> _onEnd;

	[SerializeField]
	private List<GameObject> _onStart;

	private Vector3 _start;

	private Vector3 _end;

	public float Length { get; private set; }

	public void UpdateView(Vector3 start, Vector3 end)
	{
		_start = start;
		_end = end;
		Length = Vector3.Distance(_start, _end);
		foreach (LineRenderer item in _linesFromStartToEnd)
		{
			item.SetPosition(0, start);
			item.SetPosition(1, end);
		}
		foreach (Transform item2 in _meshesFromStartToEnd)
		{
			// Meshes are assumed unit length along local Z: centred between the ends and stretched
			// to Length.
			item2.position = (start + end) * 0.5f;
			item2.LookAt(end, Vector3.forward);
			item2.localScale = new Vector3(1f, 1f, Length);
		}
		foreach (LineRendererTweener item3 in _lineTweenersFromStartToEnd)
		{
			item3.StartTween(start, end);
		}
		foreach (GameObject item4 in _onEnd)
		{
			item4.transform.position = end;
			item4.transform.LookAt(start, Vector3.forward);
		}
		foreach (GameObject item5 in _onStart)
		{
			item5.transform.position = start;
			item5.transform.LookAt(end, Vector3.forward);
		}
	}
}
