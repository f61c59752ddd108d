using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Base;
using AstroLords;
using AstroLords.Player;
using AstroLords.Services;
using BaseLogic;
using UnityEngine;
using Action=System.Action;
using Random=UnityEngine.Random;


public class HexBuilder : MonoBehaviour
{

    private const int MouseLeftButton = 0;
    private bool _highlight3Hexes = false;


    public static bool isClickable = true;


    public event System.Action<Hexagon> HexClicked;

    public bool IsBuildingDrag
    {
        get; private set;
    }

    [SerializeField]
    private List<Hexagon> _hexes = new List<Hexagon>();

    public List<Hexagon> Hexes
    {
        get { return _hexes; }
    }

    private Assets.Scripts.Base.Building _buildingProject;

    private Hexagon _hex1, _hex2, _hex3;
    private Hexagon _lastHexClicked;

    private bool _highlightError = false;

    private Camera _guiCamera;
    private Camera _shopCamera;

    private bool _isInPlacingMode;

    private void Awake()
    {
        _singletonInstance = this;
        _highlightError = false;
        _hexes.Sort(Compare);

        PopUpController.Instance.onAboutToOpenPopup += OnAboutToOpenPopup;
    }

    //we need this variable because in online mode we not destroy last AstroLords.Player.BaseView2.ShownBaseAsteroidModel.
    public static HexBuilder ShownAsteroidInstance { get { return AstroLords.Player.BaseView2.ShownBaseAsteroidModel == null ? null : AstroLords.Player.BaseView2.ShownBaseAsteroidModel.HexBuilder; } }

    public static bool IsInited { get { return _singletonInstance != null; } }

    // Use this for initialization
    void Start()
    {
        _guiCamera = GameObject.Find("GUI Camera").GetComponent<Camera>();
        var shopCamObj = GameObject.Find("ShopCamera");
        if (shopCamObj != null)
            _shopCamera = shopCamObj.GetComponent<Camera>();

#if UNITY_STANDALONE
        FingerGestures.OnTap += OnTap;
        FingerGestures.OnDragBegin += OnDragBegin;
        FingerGestures.OnDragMove += OnDragMove;
        FingerGestures.OnDragEnd += OnDragEnd;
#elif UNITY_IPHONE || UNITY_ANDROID || UNITY_BLACKBERRY
        FingerGestures.OnTap += OnTap;
        FingerGestures.OnDragBegin += OnDragBeginOnMobile;
        FingerGestures.OnDragMove += OnDragMoveOnMobile;
        FingerGestures.OnDragEnd += OnDragEndOnMobile;
#endif        
        InitHighlight();
    }

    private void OnDestroy()
    {
        #if UNITY_STANDALONE
               FingerGestures.OnTap -= OnTap;
               FingerGestures.OnDragBegin -= OnDragBegin;
               FingerGestures.OnDragMove -= OnDragMove;
               FingerGestures.OnDragEnd -= OnDragEnd;
        #elif UNITY_IPHONE || UNITY_ANDROID  || UNITY_BLACKBERRY
               FingerGestures.OnTap -= OnTap;
               FingerGestures.OnDragBegin -= OnDragBeginOnMobile;
               FingerGestures.OnDragMove -= OnDragMoveOnMobile;
               FingerGestures.OnDragEnd -= OnDragEndOnMobile;
        #endif
        PopUpController.Instance.onAboutToOpenPopup -= OnAboutToOpenPopup;
    }

    void Update()
    {
        CheckForMouseMove();
        CheckForPositionSelectedClick();
    }

    public Hexagon GetHex(int line, int position)
    {
        var hex = _hexes.FirstOrDefault(h => h.line == line && h.linePosition == position);
        if (hex != null)
        {
            return hex;
        }
        Debug.LogError(string.Format("Can not find hex with line={0}, position={1}!", line, position));
        return null;
    }
    public Hexagon GetHex(Astrolords.Datatypes.CommandData data)
    {
        if (data == null)
        {
            Debug.LogError("Data is null");
            return null;
        }
        return GetHex(data.GetInt("line"), data.GetInt("position"));
    }

    public int Compare(Hexagon hex0, Hexagon hex1)
    {
        if (hex0.line < hex1.line)
        {
            return -1;
        }
        if (hex0.line > hex1.line)
        {
            return 1;
        }

        if (hex0.linePosition < hex1.linePosition)
        {
            return -1;
        }
        if (hex0.linePosition > hex1.linePosition)
        {
            return 1;
        }
        return 0;
    }

    static bool BuildingHasTripleHexPosition(Assets.Scripts.Base.Building building)
    {
        return building != null && building.Configuration.PositionType == BuildingPositionType.TripleHex;
    }

    //returns false if building cannot be positioned here.
    //sets 3 hexes that have to be changed
    private bool SetSelectedHexes(Vector3 position)
    {
        _hex1 = GetClosestHex(_hexes, position);
        _lastBuildingPlacement = _hex1;

        if (_hex1 == null)
        {
            return false;
        }
        if (BuildingHasTripleHexPosition(_buildingProject) == false)
        {
            _hex2 = null;
            _hex3 = null;
            return true;
        }
       
        var hex1Neighbours = _hex1.neighbours.Where(h => HexAllowsBuildingOnIt(_buildingProject.BuildingType, h));
        _hex2 = GetClosestHex(hex1Neighbours, position);
        if (_hex2 == null)
        {
            return false;
        }
        var neighboursOf3 = _hex2.neighbours.Intersect(_hex1.neighbours).Where(h => HexAllowsBuildingOnIt(_buildingProject.BuildingType, h));

        _hex3 = GetClosestHex(neighboursOf3, position);

        if (_hex3 == null)
        {
            return false;
        }

        return true;
    }

    private Hexagon GetClosestHex(IEnumerable<Hexagon> candidates, Vector3 targetPos)
    {
        var closest = (Hexagon)null;
        float closestDist = 0f;
        foreach (var candidate in candidates)
        {
            var dist = candidate.Distance(targetPos);
            if (!HexAllowsBuildingOnIt(_buildingProject.BuildingType, candidate))
            {
                continue;
            }

            if (dist < closestDist || closest == null)
            {
                closest = candidate;
                closestDist = dist;
            }
        }
        return closest;
    }

    private bool PositionTargetOn3Hexes()
    {
        _buildingProject.SetPosition(new[] { _hex1, _hex2, _hex3 });
        return (HexAllowsBuildingOnIt(_buildingProject.BuildingType, _hex1) && HexAllowsBuildingOnIt(_buildingProject.BuildingType, _hex2) && HexAllowsBuildingOnIt(_buildingProject.BuildingType, _hex2));
    }
    private bool PositionTargetOn1Hex()
    {
        if (!IsInBuildingMode) return false;
        
        _buildingProject.SetPosition(new[] { _hex1 });
        return HexAllowsBuildingOnIt(_buildingProject.BuildingType, _hex1);
    }

    private bool HexAllowsBuildingOnIt(EntityType buildingType, Hexagon hex)
    {
        bool scienceRequired, higherMainBuildingRequired;
        return HexAllowsBuildingOnIt(buildingType, hex, out scienceRequired, out higherMainBuildingRequired);
    }

    private bool HexAllowsBuildingOnIt(EntityType buildingType, Hexagon hex, out bool scienceRequired, out bool higherMainBuildingRequired)
    {
        scienceRequired = false;
        higherMainBuildingRequired = false;
        //можно построить только на свободном гексе и движущем здании
        if (hex == null
            || hex.BuildingIdOnHex != -1
              && hex.BuildingIdOnHex != AstroLords.Player.BaseView2.ShownBaseAsteroidModel.MovingBuildingId
            )
        {
            return false;
        }

        var sciencesForOccupyingHex = BuildingConfig.GetBuildingConfig(buildingType).GetScienceRequirementsForOccupyingHex(hex.Type);

        bool gotSciences = false;
        bool scienceRequirementExist = false;
        if (sciencesForOccupyingHex != null)
            foreach (ProductConfig.ScienceRequirementsForProduct scienceForOccupyingHex in sciencesForOccupyingHex)
            {
                scienceRequirementExist = true;
                if (ScienceService.instance.Storage.IsScienceStudied(scienceForOccupyingHex.Name, scienceForOccupyingHex.Level))
                {
                    gotSciences = true;
                    break;
                }
            }

        if (gotSciences == false)
        {
            if (scienceRequirementExist)
                scienceRequired = true;
            return false;
        }

        //если здание - рудник, то его можно строить на соответствующих гексах только при главном здании 
        //не ниже определённого в конфигурационном файле

        if (BuildingConfig.GetBuildingConfig(buildingType).IsResourceBuilding &&
            hex.Type == Hexagon.AsteroidHexTypes.RESOURCE &&
                (
                hex.ResourcePositionOpeningLevel > AstroLords.Player.BaseView2.ShownBase.MainBuilding.Level
                )
            )
        {
            higherMainBuildingRequired = true;
            return false;
        }       
        return true;
    }

    private void UnhighlightAllHexes()
    {
        foreach (var h in _hexes)
        {
            h.Unhighlight();
        }
    }
    public bool IsInBuildingMode { get { return (_buildingProject != null); } }
    bool RepositionBuildingProjectFromWorldPos(Vector3 pos)
    {
        bool ok = SetSelectedHexes(pos);
        if (!ok) return false;

        if (_highlight3Hexes)
            ok = PositionTargetOn3Hexes();
        else
            ok = PositionTargetOn1Hex();

        UpdateHighlight();
        return ok;
    }
    bool RepositionBuildingProjectFromScreenPos(Vector2 screenPos)
    {
        RaycastHit hit;
        Ray ray = Assets.Scripts.Common.MainCamera.Instance.Camera.ScreenPointToRay(screenPos);
        if (!Physics.Raycast(ray, out hit))
        {
            return false;
        }

        if (IsGUIElementTouch(screenPos))
        {
            return false;
        }

        var hexagon = hit.collider.GetComponent<Hexagon>();

        if (hexagon == null)
        {
            return false;
        }

        return RepositionBuildingProjectFromWorldPos(hit.point);

    }

    private void UpdateHighlight()
    {
        foreach (var h in _hexes)
        {
            if (HexAllowsBuildingOnIt(_buildingProject.BuildingType, h))
            {
                if (h == _hex1 || h == _hex2 || h == _hex3)
                {
                    h.HighlightOk();
                }
                else
                {
                    h.HighlightAvailable();
                }
            }
            else
            {
                h.HighlightError();
            }
        }
    }

    public void OnPlacingConfirmed()
    {
        bool noScienceAvailableForOccReq1 = false, noScienceAvailableForOccReq2 = false, noScienceAvailableForOccReq3 = false;
        bool noHigherMBRequiredReq1 = false, noHigherMBRequiredReq2 = false, noHigherMBRequiredReq3 = false;
        bool ok = _hex1 != null && HexAllowsBuildingOnIt(_buildingProject.BuildingType, _hex1, out noScienceAvailableForOccReq1, out noHigherMBRequiredReq1);
        if (BuildingHasTripleHexPosition(_buildingProject))
        {
            ok &= _hex2 != null && HexAllowsBuildingOnIt(_buildingProject.BuildingType, _hex2, out noScienceAvailableForOccReq2,
                                                         out noHigherMBRequiredReq2);
            ok &= _hex3 != null && HexAllowsBuildingOnIt(_buildingProject.BuildingType, _hex3, out noScienceAvailableForOccReq3,
                                                         out noHigherMBRequiredReq3);
        }

        if (!ok)
        {
            if (noScienceAvailableForOccReq1 || noScienceAvailableForOccReq2 || noScienceAvailableForOccReq3)
                PopUpController.Instance.showAlertWithMessageKey("GAME_PLACEMENT_REQUIRES_TERRAFORMING");
            else if (noHigherMBRequiredReq1 || noHigherMBRequiredReq2 || noHigherMBRequiredReq3)
                PopUpController.Instance.showAlertWithMessageKey("GAME_PLACEMENT_REQUIRES_HIGHER_MAINBUILDING");
            Debug.Log("Player tried to place building in unacceptable position");
            return;
        }

        var targetHexes = new AstroLords.Base.HexCoo[_buildingProject.Positions.Length];
        int k = 0;
        foreach (var hex in _buildingProject.Positions)
        {
            targetHexes[k] = new AstroLords.Base.HexCoo(hex.line, hex.linePosition);
            ++k;
        }

        AstroLords.Player.BaseView2.ShownBaseAsteroidModel.OnBuildingPlacingConfirmed(targetHexes);
        LeavePlacingMode();


    }

    Hexagon _lastBuildingPlacement;

    bool InitialBuildingPositioning()
    {
        if (_lastBuildingPlacement != null)
            if (RepositionBuildingProjectFromWorldPos(_lastBuildingPlacement.position))
                return true;

        if (_lastHexClicked != null)
            if (RepositionBuildingProjectFromWorldPos(_lastHexClicked.position))
                return true;

        foreach (var hexagon in _hexes)
        {
            if (RepositionBuildingProjectFromWorldPos(hexagon.position))
                return true;
        }
        return false;
    }

    public void LeavePlacingMode()
    {
        _isInPlacingMode = false;
        if (_buildingProject != null && _buildingProject.gameObject != null)
        {
            _buildingProject.enabled = false;
            Destroy(_buildingProject.gameObject);
        }
        IsBuildingDrag = false;
        _buildingProject = null;
        _lastHexClicked = null;
        _lastBuildingPlacement = null;
        UnhighlightAllHexes();
        PopUpController.Instance.closeAllPopups();
        AstroLords.Player.BaseView2.ShownBaseAsteroidModel.UpdateBuildingViews(false);

    }

    private void EnterPlacingMode(Assets.Scripts.Base.Building building)
    {
        BuildingSelectPlaceView.Show(building.ActualBuildingType);
        if (_buildingProject != null)
        {
            _buildingProject.Destroy();
            _buildingProject = null;
        }

        _highlightError = false;

        UnhighlightAllHexes();
        
        _buildingProject = building;
        _buildingProject.gameObject.AddComponent<BoxCollider>();
        _highlight3Hexes = BuildingHasTripleHexPosition(building);

        var ok = InitialBuildingPositioning();

        RepositionBuildingProjectFromScreenPos(AstroInput.mousePosition);
        _isInPlacingMode = true;

        if (!ok)
        {
            LeavePlacingMode();
            if (building != null && BuildingConfig.GetBranchRoot(building.BuildingType) == EntityType.Mine)
                PopUpController.Instance.showAlertWithMessageKey("GAME_PLACEMENT_REQUIRES_HIGHER_MAINBUILDING");
            else
                PopUpController.Instance.showAlertWithMessageKey("GAME_PLACEMENT_REQUIRES_TERRAFORMING");
        }
    }


    public void BuildingPanelOnButtonCancelClicked()
    {
        LeavePlacingMode();
        AstroLords.Player.BaseView2.ShownBaseAsteroidModel.OnCancelBuildingPlacing();
    }
    public void PlaceBuilding(Assets.Scripts.Base.Building building)
    {
        EnterPlacingMode(building);
    }

    #region Input processing functions

    private void OnTap(Vector2 fingerPos, int tapCount)
    {
        if (InertialCameraManager.IsCursorOverInterfaces())
        {
            return;
        }
        if (PopUpController.PopupsClosedInCurrLoop)
            return;


        if (!isClickable)
            return;

        if (!CanHandleInput()) return;

        RaycastHit hit;
        Ray ray = Assets.Scripts.Common.MainCamera.Instance.Camera.ScreenPointToRay(fingerPos);
        if (!Physics.Raycast(ray, out hit))
        {
            return;
        }
        var hexagon = hit.collider.GetComponent<Hexagon>();
        if (hexagon == null || hexagon.IsBuildingOnHex())
        {
            return;
        }
        if (IsGUIElementTouch(fingerPos))
        {
            return;
        }
        if (!Assets.Scripts.AstroLords.Config.AppGlobalVariables.getUIStrategy.isShowBuildDialog)
        {
            return;
        }
        if (!IsInBuildingMode)
        {
            _lastHexClicked = hexagon;
            if (HexClicked != null)
                HexClicked(hexagon);
        }
        else
        {
            RepositionBuildingProjectFromScreenPos(fingerPos);
        }
    }

    private void OnDragBegin(Vector2 fingerPos, Vector2 startPos)
    {
    }

    private void OnDragMove(Vector2 fingerPos, Vector2 delta)
    {
    }

    private void OnDragEnd(Vector2 fingerPos)
    {
    }

    private void OnDragBeginOnMobile(Vector2 fingerPos, Vector2 startPos)
    {
        if (!CanHandleInput()) return;


        if (!IsInBuildingMode)
        {
            IsBuildingDrag = false;
            return;
        }

        RaycastHit hit;

        Ray ray = Assets.Scripts.Common.MainCamera.Instance.Camera.ScreenPointToRay(startPos); // for retina displays. AstroInput.mousePosition is useless here.
        if (Physics.Raycast(ray, out hit) && hit.transform.gameObject == _buildingProject.gameObject)
        {
            IsBuildingDrag = true;

            RepositionBuildingProjectFromScreenPos(fingerPos);
        }
    }

    private void OnDragMoveOnMobile(Vector2 fingerPos, Vector2 delta)
    {
        if (IsBuildingDrag)
        {
            RepositionBuildingProjectFromScreenPos(fingerPos);
        }
    }

    private void OnDragEndOnMobile(Vector2 fingerPos)
    {
        if (IsBuildingDrag)
        {
            RepositionBuildingProjectFromScreenPos(fingerPos);
            IsBuildingDrag = false;
        }
    }

    #endregion

    private bool IsGUIElementTouch(Vector2 fingerPos)
    {
        if (_guiCamera != null)
        {
            RaycastHit hit;

            Ray ray = _guiCamera.ScreenPointToRay(fingerPos);

            if (Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider.gameObject.layer == LayerMask.NameToLayer("GUI"))
            {
                return true;
            }
        }

        if (_shopCamera != null)
        {
            var ray = _shopCamera.ScreenPointToRay(fingerPos);

            var dist = Vector3.Distance(_shopCamera.transform.position, transform.position);
            if (Physics.Raycast(ray, dist))
            {
                return true;
            }

            return false;
        }
        return false;
    }

    public void CheckForPositionSelectedClick()
    {
        if (!isClickable)
            return;

        if (!CanHandleInput()) return;

        if (!IsInBuildingMode)
            return;

        if (PopUpController.PopupsClosedInCurrLoop)
            return;

        if (AstroInput.GetMouseButtonUp(MouseLeftButton))
        {
            RaycastHit hit;
            Ray ray = Assets.Scripts.Common.MainCamera.Instance.Camera.ScreenPointToRay(AstroInput.mousePosition);
            if (Physics.Raycast(ray, out hit) && hit.transform.gameObject == _buildingProject.gameObject)
            {
                OnPlacingConfirmed();
            }
        }
    }

    void CheckForMouseMove()
    {
        if (!CanHandleInput()) return;

        if (!IsInBuildingMode)
        {
            return;
        }

        RepositionBuildingProjectFromScreenPos(AstroInput.mousePosition);
    }

    private static bool CanHandleInput()
    {
        return Dialog.DialogCount <= 0 && !DebugPanel.IsActive;
    }

    public static int GetHexesCountByRadius(int r)
    {
        if (r <= 0)
            return 0;

        if (r == 1)
        {
            return 1;
        }
        return (r - 1) * 6 + GetHexesCountByRadius(r - 1);
    }

    private static HexBuilder _singletonInstance;

    private void InitHighlight()
    {
        var firstHex = GetHex(0, 0);
        var secondHex = GetHex(1, 0);
        var userDir = secondHex.transform.position - firstHex.transform.position;

        foreach (var h in _hexes)
        {
            h.InitHighlight(userDir);
        }
    }

    private void OnAboutToOpenPopup()
    {
        if (_isInPlacingMode)
            LeavePlacingMode();
    }

    public void UpdateHexCrystals()
    {
        foreach (var h in _hexes)
        {
            h.UpdateHexCrystals();
        }
    }
}
