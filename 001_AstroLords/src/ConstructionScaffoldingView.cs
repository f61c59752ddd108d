/*
 * Scaffolding shown while a building is produced, bound to one model entry: it starts the shared
 * timed animation from the entry's start, end and pause state, and adds a smoke effect that
 * follows the animation's effect start and stop.
 */
using UnityEngine;

public class ConstructionScaffoldingView : StartEndAnimationManager
{

	private BuildingStateVisualizationModel _model;

    [SerializeField]
    private BaseLogic.BuildingPositionType _positionType;

    [SerializeField]
    private Animation _animation;

    [SerializeField]
    private ParticleSystem _smoke;

    protected override void Awake()
    {
		base.Awake();
        if (_positionType == BaseLogic.BuildingPositionType.None) {
            throw new System.InvalidOperationException("Scaffolding position cannot be: BuildingPositionType.None");
        }
        this.initializingAnimationName = "InitializingEditable";
        this.mainAnimationName = "BuildingEditable";
    }

	public BuildingStateVisualizationModel Model {
		get {
			return _model;
		}
	}

    public BaseLogic.BuildingPositionType PositionType
    {
        get
        {
            return this._positionType;
        }
    }
	
	/// <summary>
	/// The getter reports the model's pause state rather than the base flag; the setter still
	/// pauses or resumes the animation and effects.
	/// </summary>
	public override bool IsPaused {
		get {
			return Model.Paused;
		}
		set {
			base.IsPaused = value;
		}
	}

	public void InitBuildingAnimation(BuildingStateVisualizationModel model) {
		_model = model;
		InitAnimation(model.StateVisualizationStartTime, model.StateVisualizationEndTime, model.Paused);
	}


	private void PlaySmoke() {
		if (_smoke == null) {
			return;
		}
		_smoke.gameObject.SetActive(true);
		_smoke.Clear();
		_smoke.enableEmission = true;
		_smoke.Play();
	}

	/// <summary>
	/// Stops emitting new particles while existing ones live out, unlike PlaySmoke, which clears
	/// first.
	/// </summary>
	private void StopSmoke() {
		if (_smoke == null) {
			return;
		}
		_smoke.enableEmission = false;
	}

	protected override void StopEffects ()
	{
		base.StopEffects ();
		StopSmoke();
	}

	protected override  void PlayEffects ()
	{
		base.PlayEffects ();
		PlaySmoke();
	}
}
