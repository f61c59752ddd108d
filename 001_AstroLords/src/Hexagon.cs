/*
 * Represents one cell of the hexagonal asteroid map. Each cell knows its ring (line) and its index
 * around that ring (linePosition), and computes its neighbours from those through a HexBuilder. It
 * records the building placed on it and whether it is a common or resource cell. For resource
 * cells it spawns and replaces a crystal model that depends on the main building level and
 * terraforming science. Highlight calls go to a highlight view created by InitHighlight and also
 * switch crystal blinking. Awake has to run before position or Distance are used, because both
 * read the cached transform.
 */
using System;
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.Base;
using AstroLords.Player;
using AstroLords.Services;

/// <summary>
/// Hexagon on hexasphere.
/// </summary>
public class Hexagon : MonoBehaviour
{
    [SerializeField]
    private Hexagon[] _neighbours;

    [SerializeField]
    private Transform hexHighlightParent;

    public enum AsteroidHexTypes
    {
        COMMON,
        RESOURCE
    };
    
    private enum HexVisualization
    {
        None,
        SmallCrystal,
        BigCrystal,
        AvailableSmallCrystalForMine,
        AvailableBigCrystalForMine
    }
    public enum HighlightState
    {
        None,

        Hidden,

        Ok,

        Available,

        Error
    }

    private const int MAP_MAX_LINES = 6;

    [SerializeField]
    internal int line = -1;

    [SerializeField]
    internal int linePosition = -1;

    private Transform _transform;

    private HexHighlightView _highlightView;
    private HexVisualization _currVisualizationType;
    private GameObject _currVisualization;

    /// <summary>
    /// Up direction for this hexagon.
    /// </summary>
    public Vector3 UpDirection
    {
        get
        {
            // Uses the first normal of the shared mesh, turned into world space, as the cell's
            // outward direction.
            return transform.TransformDirection(GetComponent<MeshFilter>().sharedMesh.normals[0]);
        }
    }

    public MeshCollider collider
    {
        get;
        private set;
    }

    public Hexagon[] neighbours {
        get {
            return _neighbours;
        }
        private set
        {
            _neighbours = value;
        }
    }

    public Building BuildingOnHex { get; set; }

    public bool IsBuildingOnHex()
    {
        return BuildingOnHex != null;
    }

    public long BuildingIdOnHex
    {
           // Returns -1 when the cell is empty.
           get { return BuildingOnHex != null ? BuildingOnHex.Id  : -1; }
    }

    public void SetCommonHexType()
    {
        Type = AsteroidHexTypes.COMMON;
    }
    public void SetResourceHexType(int openingLevel)
    {
        Type = AsteroidHexTypes.RESOURCE;
        ResourcePositionOpeningLevel = openingLevel;
    }
    public AsteroidHexTypes Type
    {
        get;
        private set;
    }
    public int ResourcePositionOpeningLevel
    {
        get;private set;
    }
   
   
    /// <summary>
    ///  Returns offset of main diagonal related to this hex position line.
    ///  0 if this hex is on main diagonal.
    ///  1 if this hex is on first(impassive) diagonal.
    ///  2 if this hex is on second(passive) diagonal.
    /// </summary>
    /// <returns></returns>
    private int GetMainDiagonal()
    {
        return linePosition/line;
    }

    /// <summary>
    /// Returns true if this hex is on one of diagonals.
    /// </summary>
    /// <returns></returns>
    private bool OnDiagonal()
    {
        // True when the cell sits on a corner of its ring, that is, when linePosition is a
        // multiple of line.
        if (linePosition%line == 0)
            return true;
        return false;
    }

    public void CalculateNeighbours(HexBuilder hexHolder)
    {
        int count;
        if (line == MAP_MAX_LINES - 1)
        {
            if (OnDiagonal() == true)
                count = 3;
            else
                count = 4;
        }
        else count = 6;

       
        var result = new Hexagon[count];

        // The centre cell's neighbours are simply the six cells of ring 1.
        if (line == 0)
        {
            result[0] = hexHolder.GetHex(1, 0);
            result[1] = hexHolder.GetHex(1, 1);
            result[2] = hexHolder.GetHex(1, 2);
            result[3] = hexHolder.GetHex(1, 3);
            result[4] = hexHolder.GetHex(1, 4);
            result[5] = hexHolder.GetHex(1, 5);
            neighbours = result;
            return;
        }
        int counter = 0;
        int mainDiagonal = this.GetMainDiagonal();

        result[counter] = hexHolder.GetHex(line, NormalizePosition(line,linePosition + 1));
        counter++;
        result[counter] = hexHolder.GetHex(line,NormalizePosition(line,linePosition - 1));
        counter++;

        if (OnDiagonal() == true)
        {
            if (line != MAP_MAX_LINES - 1)
            {
                result[counter] = hexHolder.GetHex(line+1, NormalizePosition(line+1, linePosition + mainDiagonal));
                counter++;
                result[counter] = hexHolder.GetHex(line+1, NormalizePosition(line+1, linePosition + mainDiagonal - 1));
                counter++;
                result[counter] = hexHolder.GetHex(line+1, NormalizePosition(line+1, linePosition + mainDiagonal + 1));
                counter++;
            }
            // Not normalized because it never leaves range: L·k − k = (L−1)·k with k < 6 always
            // lies within 0 to 6(L−1)−1.
            result[counter] = hexHolder.GetHex(line-1, linePosition - mainDiagonal);
            counter++;
        }
        else
        {
            // An edge cell touches two outer and two inner cells. The outer-ring branch skips the
            // outer pair, which leaves the 4 slots allocated above.
            if (line != MAP_MAX_LINES-1)
            {
                result[counter] = hexHolder.GetHex(line + 1, NormalizePosition(line + 1, linePosition + mainDiagonal));
                counter++;
                result[counter] = hexHolder.GetHex(line + 1, NormalizePosition(line + 1, linePosition + mainDiagonal + 1));
                counter++;
            }
            result[counter] = hexHolder.GetHex(line - 1, NormalizePosition(line - 1, linePosition - mainDiagonal));
            counter++;
            result[counter] = hexHolder.GetHex(line-1, NormalizePosition(line-1, linePosition - mainDiagonal - 1));
            counter++;
            
        }
        neighbours = result;
    }

    /// <summary>
    /// returns normalized position in range 0 : line*6-1
    /// </summary>
    /// <param name="line"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    private int NormalizePosition(int line,int position)
    {
        if (position < 0)
            return (line*MAP_MAX_LINES + position);
        if (position > line*MAP_MAX_LINES-1)
            return position - (line*MAP_MAX_LINES);
        return position;
    }

    public bool IsNeighbour(Hexagon other)
    {
        // Throws if neighbours is null, so CalculateNeighbours or serialized neighbours must be
        // set first.
        foreach (Hexagon neighbour in neighbours)
        {
            if (neighbour.Equals(other))
                return true;
        }
        return false;
    }

    void Awake()
    {
        // The cached transform backs Distance and position.
        _transform = transform;
        if (collider == null)
        {
            collider = GetComponent<MeshCollider>();
        }
        if (collider == null)
        {
            // The collider is required, so a cell without a MeshCollider fails at load time.
            throw new InvalidOperationException("Cannot find MeshCollider component on hexagon!");
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    public void HighlightOk()
    {
        SetHighlightState(HighlightState.Ok);
    }

    public void HighlightAvailable()
    {
        SetHighlightState(HighlightState.Available);
    }

    public void HighlightError()
    {
        SetHighlightState(HighlightState.Error);
    }

    public void Unhighlight()
    {
        SetHighlightState(HighlightState.Hidden);
    }

    private void SetHighlightState(HighlightState state)
    {
        // Before InitHighlight has created a view, only the crystal blinking is updated.
        if (_highlightView != null)
        {
            _highlightView.SetState(state);
        }

        SetHexVisualizationHighlightState(state);
    }

    public void InitHighlight(Vector3 forward)
    {
        // Without a resource container no view is created, and later highlight calls only affect
        // crystals.
        if(BaseResourceContainer.Instance == null)
            return;

        _highlightView = BaseResourceContainer.Instance.GetHexHighlightInstance();
        // The view is parented to hexHighlightParent when set, otherwise to the cell itself, and
        // starts Hidden.
        if (hexHighlightParent != null)
            _highlightView.transform.parent = hexHighlightParent;
        else
            _highlightView.transform.parent = transform;
        _highlightView.Init(forward);
        SetHighlightState(HighlightState.Hidden);
    }
    public float Distance(Vector3 pos)
    {
        return Vector3.Distance(_transform.position, pos);
    }
    
    public Vector3 position
    {
        get
        {
            return _transform.position;
        }
    }

    public CommandData Serialize()
    {
        var commandData = new CommandData();
        // Only the two coordinates are sent, under the keys "line" and "linePosition".
        commandData.SetInt("line", line);
        commandData.SetInt("linePosition", linePosition);
        return commandData;
    }

    public override string ToString()
    {
        return line + ","+ linePosition;
    }
    
    public void UpdateHexCrystals()
    {
        HexVisualization visualization;
        // Non-resource cells and cells with a building show no crystal.
        if (Type != AsteroidHexTypes.RESOURCE || IsBuildingOnHex())
        {
            visualization = HexVisualization.None;
        }
        else
        {
            // isLocked is true while the hex's opening level is above the current main
            // building level. For example, level 5 against a main building at level 3 is true, so
            // the non-available crystal variant is shown.
            bool isLocked = ResourcePositionOpeningLevel > BaseView2.ShownBase.MainBuilding.Level;
            // Terraforming science at level 1 switches the crystals to the small variants.
            bool isTerraformed = BaseService<ScienceService>.instance.Storage.IsScienceStudied("teraforming", 1);

            if (isTerraformed)
                visualization = isLocked ? HexVisualization.SmallCrystal : HexVisualization.AvailableSmallCrystalForMine;
            else
                visualization = isLocked ? HexVisualization.BigCrystal : HexVisualization.AvailableBigCrystalForMine;
        }

        // Rebuilds only on a change. Because the initial type is None, a cell that stays None
        // never calls SetVisualization.
        if (_currVisualizationType != visualization)
        {
            SetVisualization(visualization);            
        }
    }

    private void SetVisualization(HexVisualization newVisualization)
    {
        // The previous crystal is always destroyed first, so each cell holds at most one.
        if (_currVisualization != null)
        {
            Destroy(_currVisualization);
            _currVisualization = null;
        }

        _currVisualizationType = newVisualization;

        bool randomScale;
        switch (newVisualization)
        {
            case HexVisualization.None:
                // None returns after clearing, so nothing below runs.
                return;
            case HexVisualization.BigCrystal:
                _currVisualization = BaseResourceContainer.Instance.GetOnlyMinesResourceHexCrystal();
                randomScale = true;
                break;
            case HexVisualization.SmallCrystal:
                _currVisualization = BaseResourceContainer.Instance.GetOpenedResourceHexCrystal();
                randomScale = true;
                break;
            case HexVisualization.AvailableBigCrystalForMine:
                _currVisualization = BaseResourceContainer.Instance.GetAvailableMinesResourceHexCrystalBig();
                randomScale = false;
                break;
            default: //AvailableSmallCrystalForMine
                _currVisualization = BaseResourceContainer.Instance.GetAvailableMinesResourceHexCrystal();
                randomScale = false;
                break;
        }

        _currVisualization.transform.parent = transform;
        _currVisualization.transform.localPosition = Vector3.zero;
        // When randomScale is true the crystal gets a random z rotation from 0 to 359 degrees.
        // Otherwise it is turned to face UpDirection.
        if (randomScale)
            _currVisualization.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
        else
            _currVisualization.transform.up = UpDirection;

        _currVisualization.transform.localScale = Vector3.one;
    }

    private void SetHexVisualizationHighlightState(HighlightState state)
    {
        if (_currVisualization == null)
            return;

        HexCrystalView crystalView = _currVisualization.GetComponent<HexCrystalView>();
        if (crystalView == null)
            return;
        // Crystals blink only in the Available and Ok highlight states; every other state turns
        // blinking off.
        bool blinksState = state == HighlightState.Available || state == HighlightState.Ok;
        crystalView.SetBlinksEnabled(blinksState);
    }
}
