using UnityEngine;

/// <summary>
/// Grows its line from the start point to the end point over _duration seconds after each
/// StartTween.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class LineRendererTweener : MonoBehaviour
{
	[SerializeField]
	private float _duration = 0.2f;

	private LineRenderer _line;
	private Vector3 _start;
	private Vector3 _end;
	private float _startTime;

	public void StartTween(Vector3 start, Vector3 end)
	{
		if (_line == null)
		{
			_line = GetComponent<LineRenderer>();
		}
		_start = start;
		_end = end;
		_startTime = Time.time;
		enabled = true;
		UpdateLine();
	}

	private void Update()
	{
		if (_line == null)
		{
			return;
		}
		UpdateLine();
	}

	private void UpdateLine()
	{
		float t = _duration > 0f ? (Time.time - _startTime) / _duration : 1f;
		_line.SetPosition(0, _start);
		_line.SetPosition(1, Vector3.Lerp(_start, _end, t));
		if (t >= 1f)
		{
			enabled = false;
		}
	}
}
