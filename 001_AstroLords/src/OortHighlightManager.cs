/*
 * Shows a marker on a sphere of radius 15 at a latitude and longitude. It restarts the marker's
 * tweens when the spot moves or reappears, and hides it once the camera leaves Oort distance. A
 * tap is turned into a location, shown in the labels and sent to AsteroidMovementView as the
 * destination. A second tap on the same whole-degree cell sends OnClick to the start-manoeuvre
 * button. Setting HighlightedPos from outside, as OortController does for espionage, goes through
 * the same marker path.
 */
using UnityEngine;
using AstroLords.Base;
using AstroLords.OortCloud;

public class OortHighlightManager : MonoBehaviour {

    [SerializeField]
    private LineRenderer _lattitudeLine;
    [SerializeField]
    private LineRenderer _longitudeLine;

    [SerializeField]
    private GameObject _highlightTarget;


    [SerializeField]
    private UILabel _ouputLongitude;
    [SerializeField]
    private UILabel _ouputLattitude;

    [SerializeField]
    private GameObject _startManeurButton;
    [SerializeField]
    private int lattitudeEdgesCount = 50;
    

	public bool ViewEnabled{ get; private set;}

    public static OortHighlightManager Instance 
    {
        get; private set;
    }

    private IReadonlyOortLocationModel _highlightedPos;

    void Awake()
    {
        Instance = this;
        ViewEnabled = false;
        // Starts at (0, 0) with the marker hidden, so the first highlight has a previous position
        // to compare against.
        _highlightedPos = new OortLocationModel(0, 0);
        _highlightTarget.SetActive(false);
    }

  

    void OnEnable()
    {
        // The subscription is removed in OnDisable, so a disabled manager ignores camera changes.
        OortCameraController.OnCameraStateChanged += OnCameraDistanceChanged;
    }

    void OnDisable()
    {
        OortCameraController.OnCameraStateChanged -= OnCameraDistanceChanged;
    }

    void OnCameraDistanceChanged(OortCameraController.DistanceState prevDistance, OortEntityView selected, OortCameraController.DistanceState distance)
    {
        // Every camera state except Oort hides the highlight.
        if(distance != OortCameraController.DistanceState.Oort)
            UnhighlightLocation();
    }

	void Update () {
	
	}
    
    public IReadonlyOortLocationModel HighlightedPos
    {
        get
        {
            return _highlightedPos;
        }
        set
        {
            // HighlightLocation runs before the field is replaced, so it compares the new
            // coordinates against the previous ones.
            HighlightLocation(value.Latitude, value.Longitude);
            _highlightedPos = value;
        }
    }

    public float Radius { get { return 15; } }

    void HighlightLocation(float lattitude, float longitude)
    {
        float currLattitude;

        for (int i = 0; i < lattitudeEdgesCount; i++)
        {
            float currLongitude = longitude;
            currLattitude = i  / (lattitudeEdgesCount - 1f) * 180 - 90;
            
            Vector3 lattitudePoint = GeometryUtils.getSphereLocation(currLongitude, currLattitude, Radius);
            
        }

        currLattitude = lattitude;

        for (int i = 0; i < lattitudeEdgesCount * 2; i++)
        {
            float currLongitude = i / (lattitudeEdgesCount - 1f) * 360;
            
            Vector3 longitudePoint = GeometryUtils.getSphereLocation(currLongitude, currLattitude, Radius);

        }

        _highlightTarget.transform.position = GeometryUtils.getSphereLocation(longitude, lattitude, Radius);
        _highlightTarget.SetActive(true);

        // Tweens restart when the marker was hidden or when either coordinate moved by 1 degree or
        // more. For example, moving from (10.2, 20) to (10.8, 20.5) while visible does not restart
        // them.
        if(!ViewEnabled || (Mathf.Abs(_highlightedPos.Latitude - lattitude) >= 1 || Mathf.Abs(_highlightedPos.Longitude - longitude) >= 1))
        {
            var tweeners = _highlightTarget.GetComponentsInChildren<UITweener>();
            foreach (var tween in tweeners)
            {
                tween.Reset();
                tween.Play(true);
            }
        }

        ViewEnabled = true;
    }

    public void UnhighlightLocation()
    {
        ViewEnabled = false;
        _highlightTarget.SetActive(false);
    }

    public void OnHighlightTap(Vector3 point)
    {
        if(InertialCameraManager.IsCursorOverInterfaces())
            return;
        IReadonlyOortLocationModel point1 = GeometryUtils.GetOortLocationByPoint(point);
        // The int casts truncate toward zero, so 10.1 and 10.9 fall in the same cell, and so do
        // -0.5 and 0.5. The comparison uses the position from before this tap.
        bool isActionMode = ((int)point1.Longitude == (int)HighlightedPos.Longitude) && ((int)point1.Latitude == (int)HighlightedPos.Latitude);

        HighlightedPos = point1;

        AsteroidMovementView.SetDestinationCoo(point1);

        if (_ouputLongitude != null)
            _ouputLongitude.text = ((int)point1.Longitude).ToString();

        if (_ouputLattitude != null)
            _ouputLattitude.text = ((int)point1.Latitude).ToString();
        
        // The second tap on the same cell triggers the manoeuvre button's OnClick, and no receiver
        // is required.
        if(isActionMode && _startManeurButton != null)
            _startManeurButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);

        AstroLords.UI.Oort.OortUiController.Instance.onShowClick();
    }

    
}
