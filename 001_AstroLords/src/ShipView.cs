/*
 * Draws a battle ship's visual state each frame. HP and shield values ease toward the server
 * targets, the shield sphere is scaled, the minimap icon is kept up to date, and a charge-up
 * effect, rotation tweens, a radius circle and shield hit effects are managed. Visibility changes
 * swap each model renderer between its own material and a dissolve material and fade a
 * "_Visibility" value over a fixed number of client ticks. Show and Hide run when IsVisible
 * actually changes, and Init resets the dissolve state. Update runs the per-frame steps in a fixed
 * order.
 */
using System.Collections.Generic;
using System.Collections;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using UnityEngine;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(Animation))]
public class ShipView : MonoBehaviour, IValidatable
{
    private bool _isClosed = true;
    private bool _isVisible = true;

    private const float PreparingToShootEffectDuration = 2f;

    [SerializeField] protected Transform _shieldSphere;
	[SerializeField] protected Transform _shipTransform;
		
	private Renderer _outerShield;
	private PoolItem _subSpaceModel;
	protected Battle.ShipBase _shipBase;
	protected IndissolubleNumber _currVisualHP;
	private IndissolubleNumber _currShieldVisualSize;
	[SerializeField]
    private GameObject _PowerGather;
	private float _lastShootPreparationStart;
	private bool _endReceived;
	[SerializeField]
	private List<Renderer> modelRenderers;
	
	/// <summary>
	/// Reports the first problem found in the serialized renderer list, or an empty string when no
	/// problem is found.
	/// </summary>
	string IValidatable.Validate()
	{
		if (modelRenderers == null)
			return "modelRenderers == null, its invalid, this list should contain all renderers used to render ship mesh";
		
		foreach (var renderer in modelRenderers)
			if (renderer.ToString() == "null")
			   	return "modelRenderers list contains 'null', its invalid, this list should contain all renderers used to render ship mesh";
		
		
		return string.Empty;
	}
	
	public Renderer OuterShield
	{
		get { return _outerShield; }
	}
	
	private void InitHP(int initialHP)
	{
		// The first value sets the starting point; later values go through SetTargetValue and are
		// approached over time.
		_currVisualHP = new IndissolubleNumber(2.2f, initialHP);
	}
	
	public virtual void SetHP(int hp)
	{
		if (_currVisualHP == null)
			InitHP(hp);
		else
			_currVisualHP.SetTargetValue(hp);	
	}
	
	public void UpdateHP()
	{
		_currVisualHP.Update();
	}
	
	public int ShownHP
	{
		get
		{
		    return _currVisualHP != null ? _currVisualHP.IntValue : 0;
		}
	}
	
	private void InitShield(int initialSize)
	{
		_currShieldVisualSize = new IndissolubleNumber(1.3f, initialSize);
	}
	
	public virtual void SetShieldSize(int size)
	{
		if (_currShieldVisualSize == null)
			InitShield(size);
		else
			_currShieldVisualSize.SetTargetValue(size);
	}
	
	public void UpdateShield()
	{
		if (_currShieldVisualSize == null)
			return;
		_currShieldVisualSize.Update();
		// The shield is scaled relative to the ship's size: a shown shield of 30 on a ship of size
		// 15 gives a scale of 2.
		_shieldSphere.localScale = Vector3.one * _currShieldVisualSize.FloatValue / _shipBase.ShipSize;
	}
	
	public int ShownShield
	{
		get
		{
		    return _currShieldVisualSize.IntValue;
		}
	}
	
	public int ShipSizeOnServer
	{
		get
		{
			// The larger of the target shield size and the ship's size.
			return Mathf.Max(_currShieldVisualSize.IntTargetValue, _shipBase.ShipSize);
		}
	}
	
	public bool IsEnabled
	{
		// Disabling fetches the sub-space overlay and keeps it; enabling returns that overlay to
		// the pool.
		set
		{
			if (value)
			{
				Pool.Instance.Push(_subSpaceModel);
			}
			else
			{
				_subSpaceModel = Battle.BattleResourceContainer.Instance.GetSubSpaceShipOverlayGameObject();
			}
		}
	}
	
	public void StartPreparingToShoot()
	{
		_lastShootPreparationStart = Time.time;
		_endReceived = false;

        if(_PowerGather != null)
            _PowerGather.SetActive(true);
	}
	
	public void StopPreparingToShoot()
	{
		_endReceived = true;
	}

	/// <summary>
	/// Hides the charge effect only after StopPreparingToShoot was called and at least 2 seconds
	/// have passed since the start. For example, start at 10 and stop at 10.5 hide it at 12, while
	/// a stop at 13 hides it on the next frame. Setting the start to -1 stops later frames from
	/// repeating the step.
	/// </summary>
	private void UpdatePreparingToShoot()
	{
		if (!_endReceived || _lastShootPreparationStart < 0)
			return;
		
		if (_lastShootPreparationStart + PreparingToShootEffectDuration > Time.time)
			return;
		
		_lastShootPreparationStart = -1;

		if (_PowerGather != null)
			_PowerGather.SetActive(false);
	}
	
	private void InitPreparingToShoot()
	{
		// Zero rather than -1, so a Stop without a Start hides the effect on the next frame.
		_lastShootPreparationStart = 0;
		_endReceived = false;
		if (_PowerGather != null)
			_PowerGather.SetActive(false);
	}

	private void Awake()
    {
		_shieldSphere.gameObject.SetActive(true);
		// The shield's first child holds the outer shield renderer; CreateShieldHit also attaches
		// hits to that child.
		_outerShield = _shieldSphere.GetChild(0).GetComponent<Renderer>();
		
	    _shipBase = GetComponent<Battle.ShipBase>();
        InitVisualRadius();
        InitShieldHits();
    }

	private void OnEnable()
	{
	}

    private void OnDisable()
    {
        RemoveFromMinimap();
    }

    public void AddToMinimap()
    {
        // Ships without a valid id (-1) are not added.
        if (ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset) && _shipBase.Id != -1)
        {
            MiniMapController.AddItem(_shipBase.Id, _shipBase.Type, _shipBase.IsCurrent, _shipBase.UserTeam, _shipTransform.position, _shipTransform.right);
        }
    }

    public void RemoveFromMinimap()
    {
        if (ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset))
        {
            MiniMapController.RemoveItem(_shipBase.Id);
        }
    }

    private void UpdatePos()
    {
        if (ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset))
        {
            if (IsVisible)
            {
                MiniMapController.UpdateItem(_shipBase.Id, _shipTransform.position, _shipTransform.right);
            }
        }
    }

    /// <summary>
    /// Visibility runs first so the dissolve value is set before HP, shield, minimap and charge
    /// effect are updated; the debug circles are drawn only when the global debug flag is on.
    /// </summary>
    protected virtual void Update()
    {
		UpdateVisibility();
		UpdateHP();
		UpdateShield();
        UpdatePos();
		UpdatePreparingToShoot();

	    if (AppGlobalVariables.DebugDrawGeometryInBattle)
	    {
            DebugPanel.DrawCircle(transform.position, _shipBase.ShipSize, Color.red);
	        DebugPanel.DrawCircle(transform.position, ShownShield, Color.blue);
            if(_visualRadius > 0)
                DebugPanel.DrawCircle(transform.position, _visualRadius, Color.green);
        }
    }

    public void RotateShip(float angle) 
    {
        StartCoroutine(RotateShipCoroutine(angle));
    }

    public void OnRespawned()
    {
        AddToMinimap();
        InitAnimations();
    }

    public void HideGun()
    {
    }

	public virtual void OnShieldReload()
	{
	}

    public virtual void PrepareToMove(int angle)
    {
        StartCoroutine(RotateShipCoroutine(angle));
    }

    public virtual void StopMoving()
    {
        if (IsVisible && ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset))
        {
            MiniMapController.UpdateItem(_shipBase.Id, _shipTransform.position, _shipTransform.right);
        }
    }

    protected virtual void InitAnimations()
    {
    }

    /// <summary>
    /// Tweens the model to the angle over 0.8 seconds. Negative angles are moved into 0 to 360, and
    /// angles strictly between 90 and 270 are negated and flipped 180 degrees around X. For
    /// example, -135 becomes 225, then z -225 with x 180.
    /// </summary>
    private IEnumerator RotateShipCoroutine(float angle)
    {
        if (!Battle.ShipBase.IsRotatable(_shipBase.Type))
        {
            yield break;
        }

        const float duration = 0.8f;
        Quaternion fromRotation = Quaternion.Euler(_shipTransform.eulerAngles);
        float xAngle = 0;
        if (angle < 0)
            angle += 360f;
        if (angle > 90 && angle < 270)
        {
            angle = -angle;
            xAngle = 180;
        }
        else
        {
            xAngle = 0;
        }
        Quaternion toRotation = Quaternion.Euler(xAngle, 0f, angle);
        Quaternion rotation;
        float time = 0;
        float t = 0;
        while (t <= 1f)
        {
            rotation = Quaternion.Lerp(fromRotation, toRotation, t);
            _shipTransform.rotation = rotation;
            time += Time.deltaTime;
            t = time / duration;
            if (IsVisible && ShipModel.IsShownOnMinimap(_shipBase.Type, _shipBase.ShipPreset))
            {
                MiniMapController.UpdateItem(_shipBase.Id, _shipTransform.position, _shipTransform.right);
            }
            // Each step waits for the end of the frame and updates the minimap icon while the ship
            // is visible.
            yield return new WaitForEndOfFrame();
        }
        // The loop exits after t passes 1, so the final rotation is set exactly.
        _shipTransform.rotation = toRotation;
    }

	public bool IsVisible
	{
		get
		{
			return _isVisible;
		}
		
		set
		{
			if (gameObject == null)
				return;
			
			bool wereItVisible = _isVisible;
			_isVisible = value;

			// Every child renderer is toggled except those under the ship's effect views, whose
			// visibility is left unchanged.
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);

			List<GameObject> effects = _shipBase.GetEffectViews();
			List<Renderer> renderersInEffects = new List<Renderer>();
		
			foreach (var effect in effects)
			{
				var effectRenderers = effect.GetComponentsInChildren<Renderer>();
				renderersInEffects.AddRange(effectRenderers);
			}

			foreach (var renderer in renderers)
			{
				if (!renderersInEffects.Contains(renderer))
					renderer.enabled = value;
			}

			// A fade starts on every assignment, even when the value did not change, but Show and
			// Hide run only on a real change.
			if (value)
				StartMakingVisible();
			else
				StartMakingInvisible();

			if (wereItVisible != _isVisible)
				if (_isVisible)
					Show();
				else
					Hide(false);
		}
	}

	List<Material> _fullyVisibleMaterials;
	List<Material> _partlyVisibleMaterials;
	/// <summary>
	/// Builds two lists indexed like modelRenderers: each renderer's material, and a dissolve
	/// material using its main texture plus the shared noise texture.
	/// </summary>
	private void AwakeDisappearing()
	{
		_fullyVisibleMaterials = new List<Material>();
		_partlyVisibleMaterials = new List<Material>();

		int i = 0;
		foreach (var modelRenderer in modelRenderers)
		{
			_fullyVisibleMaterials.Add(modelRenderer.material);
			Material partialVisibleMaterial = new Material(Shader.Find("Astrolords/DisapearingShader"));
			partialVisibleMaterial.SetTexture("_MainTex", _fullyVisibleMaterials[i].GetTexture("_MainTex"));
			partialVisibleMaterial.SetTexture("_Noise", Battle.BattleResourceContainer.Instance.GetNoiseTexture());
			_partlyVisibleMaterials.Add(partialVisibleMaterial);
			i++;
		}
	}

	private void InitDisappearing()
	{
		// The material lists are built lazily, on the first Init.
		if (_fullyVisibleMaterials == null)
			AwakeDisappearing();

		_visibilityTransitionExists = false;
		_visibilityTransitionToVisible = false;
		_visibilityTransitionStartTime = -1;
		_fullyVisible = true;
		if (_outerShield != null)
			_outerShield.enabled = true;
		SetVisibilityMaterial(fullyVisible: true);
		_noiseOffset = 0;
	}

	private void InitDisappearingEffect()
	{
		_visibilityTransitionExists = true;
		_visibilityTransitionToVisible = false;
		_visibilityTransitionStartTime = AppGlobalVariables.ClientTick;
		_fullyVisible = false;
		SetVisibilityMaterial(fullyVisible: false);
		_noiseOffset = 0;
	}

	private void SetVisibilityMaterial(bool fullyVisible)
	{
		int i = 0;
		foreach (var modelRenderer in modelRenderers)
		{
			// Relies on both material lists staying index-aligned with modelRenderers.
			modelRenderer.material = fullyVisible ? _fullyVisibleMaterials[i] : _partlyVisibleMaterials[i];
			modelRenderer.enabled = true;
			i++;
		}
	}

	private float _minVisibility;
	private float _noiseOffset;
	private const float partlyDisappearingOffsetSpeed = 0.3f;
	private const float partlyDisappearingMinVisibility = 0.8f;
	public void StartMakingPartlyInvisible()
	{
		InitDisappearingEffect();
		// Fades out only to 0.8 visibility, so the model stays mostly visible and the noise keeps
		// scrolling.
		_minVisibility = partlyDisappearingMinVisibility;
	}

	private void StartMakingInvisible()
	{
		InitDisappearingEffect();
		_minVisibility = 0;
		var blink = Battle.BattleResourceContainer.Instance.CreateDisappearingBlink();
		blink.transform.position = transform.position;
	}

	/// <summary>
	/// The material is not swapped here; the fade runs on the dissolve materials and
	/// UpdateVisibility restores the full ones when it ends.
	/// </summary>
	public void StartMakingVisible()
	{
		_visibilityTransitionExists = true;
		_visibilityTransitionToVisible = true;
		_visibilityTransitionStartTime = AppGlobalVariables.ClientTick;
	}

	private const long _visibilityTransitionDuration = 2000;
	private bool _fullyVisible = true;
	private bool _visibilityTransitionExists;
	private bool _visibilityTransitionToVisible;
	private long _visibilityTransitionStartTime;
	private void UpdateVisibility()
	{
		if (!_visibilityTransitionExists)
		{
			if (!_fullyVisible)
				UpdateDisappearingAnimation();
			return;
		}
		// Progress is the elapsed client ticks over 2000: 1000 ticks gives 0.5.
		float transitionProgress = (AppGlobalVariables.ClientTick - _visibilityTransitionStartTime) / (float)_visibilityTransitionDuration;
		if (transitionProgress >= 1f)
		{
			_visibilityTransitionExists = false;
			if (_visibilityTransitionToVisible)
			{
				SetVisibilityMaterial(fullyVisible:true);
				_fullyVisible = true;
			}
			else if (_minVisibility <= float.Epsilon)
			{
				foreach (var modelRenderer in modelRenderers)
				{
					modelRenderer.enabled = false;
				}
			}
		}
		transitionProgress = Mathf.Clamp01(transitionProgress);

		// Fading out from a minimum of 0.8 at progress 0.5 gives visibility 0.9, so the shader
		// receives "_Visibility" 0.1.
		float visibility = _minVisibility + (1f - _minVisibility) * (_visibilityTransitionToVisible ? transitionProgress: 1f - transitionProgress);
		foreach (var modelRenderer in modelRenderers)
		{
			modelRenderer.material.SetFloat("_Visibility", 1f - visibility);
		}
	}

	private void UpdateDisappearingAnimation()
	{
		// The noise offset scrolls at 0.3 units per second while the ship stays partly visible
		// with no fade running.
		_noiseOffset += Time.deltaTime * partlyDisappearingOffsetSpeed;
		foreach (var modelRenderer in modelRenderers)
		{
			modelRenderer.material.SetTextureOffset("_Noise", Vector2.one * _noiseOffset);
		}
	}

	#region VisualRadius
	[SerializeField]
	private Transform _circlePlane;
	private Material _circleMaterial;
	private int _visualRadius;

	private void InitVisualRadius()
	{
		if (_circlePlane == null)
			return;
		_circlePlane.gameObject.SetActive(false);
	}

	public void SetVisualRadius(int radius)
	{
		_visualRadius = radius;
		if (_circlePlane == null)
		{
			Debug.LogError("Cant show visual radius around ship, _circlePlane==null");
			return;
		}
		_circlePlane.gameObject.SetActive(true);
		_circleMaterial = _circlePlane.renderer.material;
		// A radius of 100 gives a plane scale of 218, a border of 0.02 and an inner radius of
		// 0.98.
		_circlePlane.localScale = Vector3.one * radius * 2 * 1.09f;
		_circleMaterial.SetFloat("_border", 2f / radius);
		_circleMaterial.SetFloat("_radius", 1 - 2f / radius);
	}
	#endregion

	#region ShieldHit
	private List<ShieldHitView> _shieldHits;
	private void InitShieldHits()
	{
		_shieldHits = new List<ShieldHitView>();
	}
	private void DestroyShieldHits()
	{
		foreach (var shieldHit in _shieldHits)
		{
			shieldHit.Destroy();
		}
		_shieldHits.Clear();
	}
	public void CreateShieldHit(Vector2 hitPos)
	{
		var shieldHit = Battle.BattleResourceContainer.Instance.CreateShieldHitView();
		if (shieldHit == null)
			return;
		// Each hit is attached to the outer shield child, reset to its origin and turned to face
		// the hit point, and it plays in the shield's current colour.
		shieldHit.transform.parent = _shieldSphere.GetChild(0);
		shieldHit.transform.localPosition = Vector3.zero;
		shieldHit.transform.localScale = Vector3.one;
		shieldHit.transform.LookAt(hitPos);
		shieldHit.Play(OuterShield.material.GetColor("_Color"));
		_shieldHits.Add(shieldHit);

		// Drops hits that have already gone back to the pool; the index only moves on when nothing
		// was removed.
		for (int i = 0; i < _shieldHits.Count; )
		{
			if (_shieldHits[i].IsInPool)
			{
				_shieldHits.RemoveAt(i);
				continue;
			}
			i++;
		}

	}
	#endregion
	public void Show()
	{
		AddToMinimap();
		InitAnimations();
		InitPreparingToShoot();
	}

	/// <summary>
	/// The flag is not used; the minimap icon is removed and all tracked shield hits are destroyed.
	/// </summary>
	public void Hide(bool hasDestroyAnimation)
	{
		RemoveFromMinimap();
		
		DestroyShieldHits();
	}
	
	public void Init()
	{
		InitDisappearing();
	}
}
