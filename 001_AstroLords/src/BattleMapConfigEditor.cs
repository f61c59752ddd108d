/*
 * Builds a debug layout of a battle map and draws it in the scene: the map bounds, red and blue
 * spawn points, one preview object, and lines of randomly scattered asteroids. The public DrawGUI
 * method draws IMGUI controls that edit the private fields directly. Update redraws everything
 * from those same fields every frame, so an edit shows up on the next frame. OnGUI only shows the
 * world position under the mouse, which UpdateMousePos computes during Update. The Log map button
 * turns the current fields into a CommandData and writes its JSON to the Unity log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain.Config;
using UnityEngine;

public class BattleMapConfigEditor : MonoBehaviour
{
	[SerializeField]
	private Camera _camera;

	/// <summary>
	/// Assigned in Awake, so it refers to whichever instance woke last.
	/// </summary>
	public static BattleMapConfigEditor Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	#region GUI

	private int _mapSizeX = 100;
	private int _mapSizeY = 100;
	/// <summary>
	/// Radius used when drawing every spawn point of both teams.
	/// </summary>
	private int _spawnPointsSize = 5;
	private List<Vector2> _redTeamSpawnPoints = new List<Vector2>();
	private List<Vector2> _blueTeamSpawnPoints = new List<Vector2>();

	private int _customObjX;
	private int _customObjY;
	private int _customCircleRadius;
	private int _customStarbaseWeaponsCount = 1;

	private Vector2 _scroll;
	private Vector2 _mousePos;
	/// <summary>
	/// Toolbar index cast straight to ObjectType, so 0, 1 and 2 mean None, Circle and Starbase.
	/// </summary>
	private int _objTypeInd;

	private List<AsteroidLine> _asteroids = new List<AsteroidLine>();
	private int _linesCount;
	/// <summary>
	/// Sizes are cycled by asteroid index: asteroid j uses _asteroidSizes[j % 3], so j = 4 gets 22
	/// and is drawn with radius 11.
	/// </summary>
	private List<int> _asteroidSizes = new List<int>{15, 22, 35};

	/// <summary>
	/// Draws only the mouse readout, in a 100x50 area 50 px from the left edge and flush with the
	/// bottom of the screen.
	/// </summary>
	public void OnGUI()
	{
		var width = Screen.width;
		var height = Screen.height;

		var size = new Vector2(100f, 50f);

		GUILayout.BeginArea(new Rect(50, height - size.y, size.x, size.y));
		GUILayout.BeginHorizontal();
		GUILayout.Label(string.Format("x={0},y={1}", (int)_mousePos.x, (int)_mousePos.y));
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	private enum ObjectType
	{
		None,
		Circle,
		Starbase
	}

	public void DrawGUI()
	{
		var width = Screen.width;
		var height = Screen.height;

		GUI.Box(new Rect(50, 40, width - 100, height - 50), "Debug Panel");
		// The content area is inset inside the box, and everything below scrolls within it.
		GUILayout.BeginArea(new Rect(60, 60, width - 120, height - 200));
		_scroll = GUILayout.BeginScrollView(_scroll);

		UpdateMapSizeGUI();
		UpdateSpawnPositionsGUI();
		UpdateDrawCustomObjectsGUI();
		UpdateAsteroidLineGUI();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Log map")) LogBattleConfig();
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("camera zoom ");
		// orthographicSize is a property and cannot be passed by ref, so it goes through a local
		// and is written back on every GUI pass.
		var zoom = _camera.orthographicSize;
		DebugPanel.NumericTextField(ref zoom);
		_camera.orthographicSize = zoom;
		GUILayout.EndHorizontal();

		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}

	#endregion

	#region Update

	/// <summary>
	/// Debug.DrawLine with no duration lasts a single frame, so all shapes must be redrawn every
	/// frame to stay visible.
	/// </summary>
	void Update()
	{
		DrawMapBorders();
		DrawSpawnPositions();
		DrawCustomObjects();
		DrawAsteroidLine();
		UpdateMousePos();
	}

	void UpdateMousePos()
	{
		// If the camera sits at z = -10 and the ray direction has z = 1, coeff is 10, and the
		// point at that distance lies on z = 0.
		var ray = _camera.ScreenPointToRay(Input.mousePosition);

		// Calculate the coefficient we need to shorten the ray (so that it still touches the z=0 plane)
		float coeff = -ray.origin.z / ray.direction.z;

		// The cast to Vector2 drops z, which is zero at this point.
		_mousePos = (Vector2) ray.GetPoint(coeff);
	}

	#endregion

	#region MapSize

	void UpdateMapSizeGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Map size x=");
		DebugPanel.NumericTextField(ref _mapSizeX);
		GUILayout.Label(" y=");
		DebugPanel.NumericTextField(ref _mapSizeY);
		GUILayout.EndHorizontal();
	}

	private void DrawMapBorders()
	{
		// The four edges of the rectangle from (0,0) to (_mapSizeX,_mapSizeY) on the z = 0 plane.
		Debug.DrawLine(new Vector3(0, 0, 0), new Vector3(_mapSizeX, 0, 0));
		Debug.DrawLine(new Vector3(0, _mapSizeY, 0), new Vector3(_mapSizeX, _mapSizeY, 0));

		Debug.DrawLine(new Vector3(0, 0, 0), new Vector3(0, _mapSizeY, 0));
		Debug.DrawLine(new Vector3(_mapSizeX, 0, 0), new Vector3(_mapSizeX, _mapSizeY, 0));

		// Integer division centres the camera on whole units: a width of 101 gives x = 50. This
		// runs every frame, so any other change to the camera's x and y is overwritten.
		_camera.transform.position = new Vector3(_mapSizeX / 2, _mapSizeY / 2, _camera.transform.position.z);
	}

	#endregion

	#region Log

	/// <summary>
	/// Produces one object with "size", "teams" (red first, then blue) and "lines". Point
	/// coordinates are cast to int, so 12.7 becomes 12.
	/// </summary>
	private void LogBattleConfig()
	{
		var res = new CommandData();

		// ******************* map size ************

		var sizeObj = new CommandData();
		sizeObj.SetInt("x", _mapSizeX);
		sizeObj.SetInt("y", _mapSizeY);

		res.SetCommandData("size", sizeObj);

		// ******************* spawn commands ************

		var teams = new ArrayList();

		var redTeam = new CommandData();
		redTeam.SetString("teamName", "red");
		var redSpawnPoints = new ArrayList();
		_redTeamSpawnPoints.ForEach(point =>
		{
			var pointObj = new CommandData();
			pointObj.SetInt("x", (int)point.x);
			pointObj.SetInt("y", (int)point.y);
			redSpawnPoints.Add(pointObj);
		});
		redTeam.SetArray("spawnPositions", redSpawnPoints);
		teams.Add(redTeam);

		// The red variables are reused, but they are reassigned to new objects, so the red entry
		// already added to teams is left unchanged.
		redTeam = new CommandData();
		redTeam.SetString("teamName", "blue");
		redSpawnPoints = new ArrayList();
		_blueTeamSpawnPoints.ForEach(point =>
		{
			var pointObj = new CommandData();
			pointObj.SetInt("x", (int)point.x);
			pointObj.SetInt("y", (int)point.y);
			redSpawnPoints.Add(pointObj);
		});
		redTeam.SetArray("spawnPositions", redSpawnPoints);
		teams.Add(redTeam);

		res.SetArray("teams", teams);

		// ******************* asteroids ************

		var asteroids = new ArrayList();
		_asteroids.ForEach(line =>
		{
			var lineObj = new CommandData();
			lineObj.SetVector2("startPos", line.StartPos);
			lineObj.SetVector2("endPos", line.EndPos);
			lineObj.SetInt("asteroidsCount", line.AsteroidsCount);
			lineObj.SetInt("rangeX", (int) line.Range.x);
			lineObj.SetInt("rangeY", (int)line.Range.y);
			// Every line gets the same fixed profile, control-point count and duration; none of
			// them can be edited in the GUI.
			lineObj.SetString("profile", "base");
			lineObj.SetInt("controlPoints", 20);
			lineObj.SetLong("duration", 1000000);
			asteroids.Add(lineObj);
		});

		res.SetArray("lines", asteroids);

		Debug.Log(res.ToJson());
	}

	#endregion

	#region SpawnPoints

	private void DrawSpawnPositions()
	{
		DrawSpawnPositions(_redTeamSpawnPoints, Color.red);
		DrawSpawnPositions(_blueTeamSpawnPoints, Color.blue);
	}

	private void DrawSpawnPositions(List<Vector2> spawnPoints, Color color)
	{
		for (var i = 0; i < spawnPoints.Count; i++)
		{
			// The circle is centred on the point and uses the shared _spawnPointsSize as its
			// radius.
			DebugPanel.DrawCircle(spawnPoints[i], _spawnPointsSize, color);
		}
	}

	private void UpdateSpawnPositionsGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Spawn points");
		GUILayout.Label(" size = ");
		DebugPanel.NumericTextField(ref _spawnPointsSize);
		GUILayout.EndHorizontal();
		DrawSpawnPointsForTeam("red", _redTeamSpawnPoints);
		DrawSpawnPointsForTeam("blue", _blueTeamSpawnPoints);
	}

	/// <summary>
	/// Resizes the list to the typed count by trimming from the end or padding with (0,0). A
	/// negative count empties it because the Count &gt; 0 guard stops the trim loop. Each point is
	/// then edited as integers, so fractional values are truncated.
	/// </summary>
	void DrawSpawnPointsForTeam(string team, List<Vector2> spawnPoints)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Team " + team + " points count = " +  spawnPoints.Count);
		var pointsCount = spawnPoints.Count;
		DebugPanel.NumericTextField(ref pointsCount);
		while (spawnPoints.Count > pointsCount && spawnPoints.Count > 0)
		{
			spawnPoints.RemoveAt(spawnPoints.Count - 1);
		}
		
		while (spawnPoints.Count < pointsCount)
		{
			spawnPoints.Add(new Vector2(0, 0));
		}
		

		GUILayout.EndHorizontal();
		for (var i = 0; i < spawnPoints.Count; i++)
		{
			var x = (int)spawnPoints[i].x;
			var y = (int)spawnPoints[i].y;

			GUILayout.BeginHorizontal();
			GUILayout.Label("x=");
			DebugPanel.NumericTextField(ref x);
			GUILayout.Label("y=");
			DebugPanel.NumericTextField(ref y);
			spawnPoints[i] = new Vector2(x, y);
			GUILayout.EndHorizontal();
		}
	}

	#endregion

	#region Custom object

	void DrawCustomObjects()
	{
		var pos = new Vector2(_customObjX, _customObjY);

		// None matches no case and draws nothing.
		switch ((ObjectType)_objTypeInd)
		{
			case ObjectType.Circle:
				DebugPanel.DrawCircle(pos, _customCircleRadius, Color.white);
				break;
			case ObjectType.Starbase:
				// The colliders are fetched again every frame for the current weapons count and
				// drawn at the preview position.
				var colliders = StarbaseConfig.Instance.GetStarbaseColliders(_customStarbaseWeaponsCount);
				foreach (var collider in colliders)
				{
					collider.DebugDraw(pos);
				}
				break;
		}
	}

	private void UpdateDrawCustomObjectsGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Custom objects drawing");
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("obj type");
		// The labels are built in enum order so that the returned index matches the cast used in
		// DrawCustomObjects.
		_objTypeInd = GUILayout.Toolbar(_objTypeInd,
			new[] {ObjectType.None.ToString(), ObjectType.Circle.ToString(), ObjectType.Starbase.ToString()});
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label(" x=");
		DebugPanel.NumericTextField(ref _customObjX);
		GUILayout.Label(" y=");
		DebugPanel.NumericTextField(ref _customObjY);
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		switch ((ObjectType)_objTypeInd)
		{
			case ObjectType.Circle:
				GUILayout.Label(" radius=");
				DebugPanel.NumericTextField(ref _customCircleRadius);
				break;
			case ObjectType.Starbase:
				GUILayout.Label(" weapons count=");
				DebugPanel.NumericTextField(ref _customStarbaseWeaponsCount);
				break;
		}
		GUILayout.EndHorizontal();
	}

	#endregion

	#region Asteroids

	private void UpdateAsteroidLineGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Asteroid lines");
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Lines count = ");
		DebugPanel.NumericTextField(ref _linesCount);
		// Same resize rule as the spawn points. New lines start at zero with no AsteroidPositions,
		// which DrawAsteroidLine then fills in.
		while (_asteroids.Count > _linesCount && _asteroids.Count > 0)
		{
			_asteroids.RemoveAt(_asteroids.Count - 1);
		}

		while (_asteroids.Count < _linesCount)
		{
			_asteroids.Add(new AsteroidLine());
		}
		GUILayout.EndHorizontal();
		for (var i = 0; i < _asteroids.Count; i ++)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("start = ");
			// AsteroidLine is a class, so the list indexer returns a reference and its fields can
			// be passed by ref and edited in place.
			DebugPanel.Vector2InputField(ref _asteroids[i].StartPos);
			GUILayout.Label("end = ");
			DebugPanel.Vector2InputField(ref _asteroids[i].EndPos);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("asteroids count = ");
			DebugPanel.NumericTextField(ref _asteroids[i].AsteroidsCount);
			GUILayout.Label("Range = ");
			DebugPanel.Vector2InputField(ref _asteroids[i].Range);
			GUILayout.EndHorizontal();
		}

		GUILayout.BeginHorizontal();
		// Regenerates the random positions of every line; otherwise they stay fixed until a line
		// is found short of positions.
		if (GUILayout.Button("Update asteroids"))
		{
			foreach (var line in _asteroids)
			{
				line.UpdateAsteroids(_asteroidSizes);
			}
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// When a line has fewer cached positions than AsteroidsCount, that line is regenerated and the
	/// whole frame's drawing ends there. For example, raising a count from 3 to 5 regenerates at j
	/// = 3, and every line draws again on the next frame.
	/// </summary>
	private void DrawAsteroidLine()
	{
		for (var i = 0; i < _asteroids.Count; i++)
		{
			for (var j = 0; j < _asteroids[i].AsteroidsCount; j++)
			{
				var size = _asteroidSizes[j % _asteroidSizes.Count];
				if (_asteroids[i].AsteroidPositions == null || _asteroids[i].AsteroidPositions.Count <= j)
				{
					_asteroids[i].UpdateAsteroids(_asteroidSizes);
					return;
				}
				DebugPanel.DrawCircle(_asteroids[i].AsteroidPositions[j], size * 0.5f, Color.gray);
			}
		}
	}


	/// <summary>
	/// Holds one line's settings together with its cached random positions, which are rebuilt only
	/// by UpdateAsteroids.
	/// </summary>
	class AsteroidLine
	{
		public Vector2 StartPos;
		public Vector2 EndPos;
		public int AsteroidsCount;
		public Vector2 Range;
		public List<Vector2> AsteroidPositions;

		/// <summary>
		/// Each asteroid is placed along the unit direction at a random offset in [-Range.x/2,
		/// length + Range.x/2], then moved along MathHlp.Rotate90 of that direction by a random
		/// offset in [-Range.y/2, Range.y/2]. For a start of (0,0), an end of (10,0) and a range of
		/// (4,2), the along-line offset falls in [-2,12] and the side offset in [-1,1].
		/// </summary>
		public void UpdateAsteroids(List<int> _asteroidSizes)
		{
			AsteroidPositions = new List<Vector2>();
			for (int i = 0; i < AsteroidsCount; i++)
			{
				var pos = StartPos;
				var dif = EndPos - StartPos;
				var length = dif.magnitude;
				dif /= length;
				pos += dif * ((Range.x + length) * UnityEngine.Random.value - Range.x * 0.5f);
				var normal = MathHlp.Rotate90(dif);
				pos += normal * (Range.y * UnityEngine.Random.value - Range.y * 0.5f);
				AsteroidPositions.Add(pos);
			}
		}
	}

	#endregion
}
