/*
 * Draws the path of the player's selected base as a polyline on a sphere, with one LineRenderer
 * for the current maneuver and another for a planned one. Update polls
 * AsteroidMovementView.OwnSelectedBase, moves the observer registration to a newly selected base
 * and redraws. Notifications from that base redraw the current maneuver as well.
 * OnPlannedManeurChanged redraws the plan line when called. State lives in statics, and Instance
 * is set in Awake, so the last instance to awake is the one drawn.
 */
using UnityEngine;
using AstroLords.Base;
using AstroLords.Observers;
using AstroLords.OortCloud;

public class TrajectoryPreview : MonoBehaviour, IObserver
{
    [SerializeField]
    private LineRenderer _trajectoryLine;
    [SerializeField]
    private LineRenderer _trajectoryProjectLine;

    [SerializeField]
    private float Distance = 100.0f;
    [SerializeField]
    private float DistancePerEdge = 1.0f;

    private static IReadonlyBaseModel _shownBase;
    public static TrajectoryPreview Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Steps along one fixed bearing from the start point, each vertex lying DistancePerEdge beyond
    /// the previous one. With Distance 100 and DistancePerEdge 1 it places 100 vertices, and the
    /// start point itself is not a vertex.
    /// </summary>
    private static void Show( float lattitude, float longitude, float bearing, float radius, bool isProjectOrActual )
    {
        LineRenderer render = isProjectOrActual ? Instance._trajectoryProjectLine : Instance._trajectoryLine;

        render.gameObject.SetActive( true );

        int count = Mathf.RoundToInt( Instance.Distance / Instance.DistancePerEdge );

        render.SetVertexCount( count );

        float longitudeDest = longitude;
        float lattitudeDest = lattitude;
        {
            for( int i = 0; i < count; i++)
            {
                float lon, lat;

                GeometryUtils.getDestinationPoint(lattitudeDest, longitudeDest, bearing, Instance.DistancePerEdge, radius, out lat, out lon);
                Vector3 pos = GeometryUtils.getSphereLocation( lon, lat, radius );

                render.SetPosition( i, pos );
                longitudeDest = lon;
                lattitudeDest = lat;
            }
        }
    }

    /// <summary>
    /// Hides the actual line when there is no base or no current maneuver. Otherwise it draws from
    /// the base's Oort coordinates along the maneuver's EndBearing, using the highlight sphere's
    /// radius.
    /// </summary>
    private static void ShowCurrManeur()
    {
        if(_shownBase == null || _shownBase.Movement.CurrManeur == null)
        {
            HideTrajectory();
            return;
        }

        Show( _shownBase.OortModel.Coo.Latitude, 
              _shownBase.OortModel.Coo.Longitude, 
              _shownBase.Movement.CurrManeur.EndBearing, 
              OortHighlightManager.Instance.Radius, 
              false );
    }

    private static void Hide( bool isProjectOrActual ) 
    {
        if( Instance == null)
        {
            return;
        }
        LineRenderer render = isProjectOrActual ? Instance._trajectoryProjectLine : Instance._trajectoryLine;
        render.gameObject.SetActive( false );
    }

    private static void HideTrajectory()
    {
        Hide( false );
    }

    /// <summary>
    /// The plan line hides when there is no planned maneuver, but it is left as it is when only the
    /// base or the highlight manager is missing.
    /// </summary>
    private static void ShowTrajectoryPlan()
    {
        if(AsteroidMovementView.plannedManeuver == null)
        {
            HideTrajectoryPlan();
            return;
        }

        if(_shownBase == null || OortHighlightManager.Instance == null)
        {
            return;
        }

        Show( _shownBase.OortModel.Coo.Latitude,
              _shownBase.OortModel.Coo.Longitude,
              AsteroidMovementView.plannedManeuver.EndBearing,
              OortHighlightManager.Instance.Radius, 
              true );
    }

    private static void HideTrajectoryPlan()
    {
        Hide( true );
    }

    public static void OnPlannedManeurChanged()
    {
       TrajectoryPreview.ShowTrajectoryPlan();
    }

    /// <summary>
    /// Re-registers and redraws only when the selected base object changes, not on every frame.
    /// </summary>
    void Update()
    {
        if(_shownBase != AsteroidMovementView.OwnSelectedBase)
        {
            if(_shownBase != null)
            {
                _shownBase.RemoveObserver( this );    
            }
            _shownBase = AsteroidMovementView.OwnSelectedBase;
            if(_shownBase != null)
            {
                _shownBase.AddObserver( this ); 
            }

            ShowCurrManeur();
        }
 
    }

    private void OnDestroy()
    {
        if(_shownBase != null)
        {
            _shownBase.Movement.RemoveObserver( this );
            _shownBase = null;
        }
    }

    #region IObserver implementation

    public void UpdateData (IObservable data)
    {
        ShowCurrManeur();
    }

    #endregion
}
