/*
 * Debug overlay for battles that draws scene bounds and asteroid collider squares with GL lines
 * after the camera renders. F5, F6 and F8 toggle the drawing flags, and F7 hides or shows the
 * asteroids themselves. Start disables the component until Battle_Inited caches the asteroid
 * manager, builds the line material and sets _isInited. Until then Update and OnPostRender return
 * early.
 */
using System.Collections.Generic;
using Battle;
using Battle.TrajectoryMath;
using UnityEngine;

public class DebugView : MonoBehaviour {

	private bool _drawSpline = false;
	private bool _drawRectangles = false;
	private bool _isInited = false;
	private bool _drawAsteroids = true;
	private bool _drawSceneBounds = false;

	public static DebugView Instance { get; private set; }

	static Material _lineMaterial;

	// Client data
	IEnumerable<SplineTrajectory> _splines;
	AsteroidManager _asteroidManager;

	static void CreateLineMaterial() {
		// Builds an alpha-blended material from inline shader source that binds vertex colors,
		// writes no depth and culls nothing, for GL line drawing.
		_lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
									 "SubShader { Pass { " +
									 "    Blend SrcAlpha OneMinusSrcAlpha " +
									 "    ZWrite Off Cull Off Fog { Mode Off } " +
									 "    BindChannels {" +
									 "     Bind \"vertex\", vertex Bind \"color\", color }" +
									 "} } }");
		
		// HideAndDontSave keeps the material and shader out of the hierarchy and out of saved
		// scenes, and unused-asset unloading won't release them.
		_lineMaterial.hideFlags = HideFlags.HideAndDontSave;
		_lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
	}

	void OnEnable()
	{
		Instance = this;
	}

	void OnDisable()
	{
		Instance = null;
	}

	// Use this for initialization
	void Start () {
		// Stays disabled until Battle_Inited turns it back on.
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!_isInited)
			return;
		if (AstroInput.GetKeyDown(KeyCode.F5)) {
			_drawSpline = !_drawSpline;
			print("Drawing splines:" + _drawSpline);
		}

		if (AstroInput.GetKeyDown(KeyCode.F6)) {
			_drawRectangles = !_drawRectangles;
			print("Drawing asteroid rectangles:" + _drawRectangles);
		}

		if (AstroInput.GetKeyDown(KeyCode.F7)) {
			_drawAsteroids = !_drawAsteroids;
			// F7 changes asteroid visibility through the manager rather than the overlay.
			_asteroidManager.ShowAsteroids(_drawAsteroids);
		}

		if (AstroInput.GetKeyDown(KeyCode.F8)) {
			_drawSceneBounds = !_drawSceneBounds;
			print("Drawing scene bounds:" + _drawSceneBounds);
		}
	}

	/// <summary>
	/// Unity calls OnPostRender only on scripts attached to a camera, after it finishes rendering,
	/// so these lines draw over the frame.
	/// </summary>
	void OnPostRender() {
		if (!_isInited)
			return;

		DrawSceneBounds();
		DrawAsteroidColliders();
		DrawAsteroidSplines();
	}

	void OnDestroy() {
	}

	void DrawSceneBounds() {
		if (!_drawSceneBounds)
			return;

		_lineMaterial.SetPass(0);
		GL.Color(Color.yellow);
		DrawRect(new Rect(0, 0, BattleConfig.Instance.SceneWidth, BattleConfig.Instance.SceneHeight));
		// The second rectangle extends 149 units past each side; for example, a width of 2000
		// spans -149 to 2149.
		DrawRect(new Rect(-149, -149,
						   BattleConfig.Instance.SceneWidth + 300 - 2,
						   BattleConfig.Instance.SceneHeight + 300 - 2));
	}

	void DrawAsteroidColliders() {
		if (!_drawRectangles)
			return;

		_lineMaterial.SetPass(0);
		GL.Color(Color.yellow);

		// DrawRect opens its own GL.LINES block for each rectangle.
		foreach (var asteroid in _asteroidManager.Asteroids) {
			// Each asteroid is drawn as a square of side Size centered on its position.
			DrawRect(asteroid.Position, asteroid.Size, asteroid.Size);
		}
	}

	void DrawAsteroidSplines() {
		if (!_drawSpline)
			return;
	}

	/// <summary>
	/// Under GL.LINES every pair of vertices is one segment, so eight vertices give the four edges.
	/// </summary>
	void DrawRect(Vector2 center, float width, float height) {
		GL.Begin(GL.LINES);

		GL.Vertex3(center.x - width / 2, center.y + height / 2, 0);
		GL.Vertex3(center.x + width / 2, center.y + height / 2, 0);

		GL.Vertex3(center.x + width / 2, center.y + height / 2, 0);
		GL.Vertex3(center.x + width / 2, center.y - height / 2, 0);

		GL.Vertex3(center.x + width / 2, center.y - height / 2, 0);
		GL.Vertex3(center.x - width / 2, center.y - height / 2, 0);

		GL.Vertex3(center.x - width / 2, center.y - height / 2, 0);
		GL.Vertex3(center.x - width / 2, center.y + height / 2, 0);

		GL.End();
	}

	void DrawRect(Rect rect) {
		GL.Begin(GL.LINES);

		GL.Vertex3(rect.xMin, rect.yMin, 0);
		GL.Vertex3(rect.xMax, rect.yMin, 0);

		GL.Vertex3(rect.xMax, rect.yMin, 0);
		GL.Vertex3(rect.xMax, rect.yMax, 0);

		GL.Vertex3(rect.xMax, rect.yMax, 0);
		GL.Vertex3(rect.xMin, rect.yMax, 0);

		GL.Vertex3(rect.xMin, rect.yMax, 0);
		GL.Vertex3(rect.xMin, rect.yMin, 0);

		GL.End();

	}

	public void Battle_Inited() {
		_splines = BattleClient.Instance.asteroidManager.Splines;
		_asteroidManager = BattleClient.Instance.asteroidManager;
		// The material is created before _isInited is set, so OnPostRender never draws without it.
		CreateLineMaterial();
		_isInited = true;
		enabled = true;
	}
}
