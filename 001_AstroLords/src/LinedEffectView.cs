/*
 * Stretches pooled line, mesh and tween effects between two points. UpdateView sets each line's
 * endpoints, stretches meshes along the segment, starts the tweens, and turns the start and end
 * objects to face each other.
 */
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
		// The distance between the two points. The meshes below use it as their z scale.
		Length = Vector3.Distance(_start, _end);
		foreach (LineRenderer line in _linesFromStartToEnd)
		{
			line.SetPosition(0, start);
			line.SetPosition(1, end);
		}
		foreach (Transform mesh in _meshesFromStartToEnd)
		{
			mesh.position = (start + end) * 0.5f;
			mesh.LookAt(end, Vector3.forward);
			// Meshes sit at the midpoint facing the end. With a start of (0,0,0) and an end of
			// (0,0,10), a mesh is centred at (0,0,5) with a z scale of 10.
			mesh.localScale = new Vector3(1f, 1f, Length);
		}
		foreach (LineRendererTweener tweener in _lineTweenersFromStartToEnd)
		{
			tweener.StartTween(start, end);
		}
		foreach (GameObject endObject in _onEnd)
		{
			// End objects sit on the end point facing the start. Start objects below mirror this.
			endObject.transform.position = end;
			endObject.transform.LookAt(start, Vector3.forward);
		}
		foreach (GameObject startObject in _onStart)
		{
			startObject.transform.position = start;
			startObject.transform.LookAt(end, Vector3.forward);
		}
	}
}
