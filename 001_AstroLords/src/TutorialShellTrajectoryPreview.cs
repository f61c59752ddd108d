/*
 * Draws a tutorial trajectory from the origin using the public power, angle and gravity fields,
 * and redraws it every frame, in the editor too because it runs in edit mode. OnEnable sizes the
 * buffers and sets the line to zeros. Each Update samples the ballistic formula at fixed time
 * steps and sends the points to the renderer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TutorialShellTrajectoryPreview : MonoBehaviour
{
	[SerializeField]
	int TimeHorizon = 6000;

	[SerializeField]
	int TimeEps = 200;

	[SerializeField]
	private LineRenderer _renderer;

	public float PowerValue;
	public float AngleValue;
	public Vector2 GravityValue;

	int _vertexCount;

	Vector2[] _positions;

	long[] _elapsedTimes;

	int PositionsCount;

	public void OnEnable()
	{
		Reset(CalcPositionsCount());
	}

	void OnDisable()
	{
	}

	void Reset(int positionsCount)
	{
		PositionsCount = positionsCount;
		_positions = new Vector2[PositionsCount];
		_elapsedTimes = new long[PositionsCount];

		_renderer.SetVertexCount(PositionsCount);

		for (int i = 0; i < PositionsCount; i++)
		{
			// Times go 0, 200, …, 5800 with the defaults; the points start at zero until Show
			// runs.
			_elapsedTimes[i] = TimeEps*i;
			_renderer.SetPosition(i, Vector3.zero);
		}
	}

	int CalcPositionsCount()
	{
		return TimeHorizon / TimeEps;
	}

	void Show(float power, float angle)
	{
		Vector2 shipPos = Vector2.zero;

		int newPositionsCount = CalcPositionsCount();

		if (newPositionsCount != PositionsCount)
			Reset(newPositionsCount);

		PositionsCount = newPositionsCount;

		// Each speed axis is rounded to an integer; power 10 at 90 degrees gives (0, 40).
		float powerScale = power * 4;
		Vector2 startSpeed = new Vector2(
			Mathf.RoundToInt(powerScale*Mathf.Cos(Mathf.Deg2Rad * angle)),
			Mathf.RoundToInt(powerScale*Mathf.Sin(Mathf.Deg2Rad * angle)));

		for (int i = 0; i < _elapsedTimes.Length; i++)
		{
			_positions[i] = GetPosition(_elapsedTimes[i], shipPos, startSpeed, GravityValue);
		}

		for (int i = 0; i < _elapsedTimes.Length; i++)
		{
			_renderer.SetPosition(i, _positions[i]);
		}

		if (!_renderer.gameObject.activeSelf)
		{
			_renderer.gameObject.SetActive(true);
		}
	}

	static Vector2 GetPosition(long elapsedTime, Vector2 startPosition, Vector2 speed, Vector2 gravity)
	{
		// Negative times clamp to the start point.
		if (elapsedTime < 0)
			return startPosition;

		// Time is in milliseconds and speed and gravity are per second; at t = 1000, speed (0, 40)
		// and gravity (0, -10) give (0, 35).
		return gravity * elapsedTime * elapsedTime / 2 / 1000000 + startPosition + speed * elapsedTime / 1000;
	}

	public void ShowTrajectoryForShootTip()
	{
		
	}

	void Update()
	{
		Show(PowerValue, AngleValue);
	}
}
