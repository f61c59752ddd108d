using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Frames the battle area with four LineRenderer strips that stay hidden until Delay seconds after
/// Start. While a BattleConfig instance exists, each frame re-reads the scene size, places
/// ShipsPivot at the right edge at mid-height, and lays the strips just outside the camera border.
/// With CameraDepend set, it also passes the camera position to the border material as scroll
/// values.
/// </summary>
public class BattleBorder : MonoBehaviour {
    public float Delay = 10f;
    public float width = 1f; // ширина границ

    public float movementMod = 1f;

    [SerializeField]
    private Transform ShipsPivot;

    [SerializeField]
    protected LineRenderer _bottom, _top, _right, _left; // стороны границ

    [SerializeField]
    protected Material _material;

    private Vector3[] _position; // координаты точек, в которых создаются границы

    public float _Z = 1f; // z-координата границ

    private float _CurTime;
    private void Start () {
        _bottom.enabled = false;
        _top.enabled = false;
        _left.enabled = false;
        _right.enabled = false;
        _CurTime = Time.time;

        if (_bottom == null || _top == null || _right == null || _left == null) {
            Debug.LogWarning(name + " have no borders initialized");
        }
        _position = new Vector3[8];
    }

    private void Update () {
        // The lines are re-enabled on every frame after the delay, not just once.
        if (Time.time > _CurTime + Delay) {
            _bottom.enabled = true;
            _top.enabled = true;
            _left.enabled = true;
            _right.enabled = true;
        }

        if (Battle.BattleConfig.Instance != null) {
            _X = Battle.BattleConfig.Instance.SceneWidth;
            _Y = Battle.BattleConfig.Instance.SceneHeight;
            if (ShipsPivot) {
                ShipsPivot.position = new Vector3(_X, _Y * 0.5f, this.ShipsPivot.transform.position.z);
            }
            SetPos();
            if (CameraDepend) {
                SetUV();
            }
        }

    }

    private float _X, _Y, _halfCurrWidth;

    private void SetPos () {
        // The 200 margin pushes each strip beyond the camera's border. The strip width is padded
        // by the same amount. Each centerline sits half a width in from the outer edge, so the
        // outer edge lies exactly at -dist or at scene size + dist. For example, with width 1 and
        // CameraBorder 100: dist is 300, currWidth is 201, and the bottom centerline is at y =
        // -199.5. That strip covers y from -300 to -99.
        float dist = AstroLords.Battle.BattleCameraController.Instance.CameraBorder + 200;

        float currWidth = width + 200;
        _halfCurrWidth = currWidth/2; // половина ширины

        _position[0] = new Vector3(-dist, // нижняя граница
            _halfCurrWidth - dist, _Z);
        _position[1] = new Vector3(_X + dist, _halfCurrWidth - dist, _Z);
        _bottom.SetPosition(0, _position[1]);
        _bottom.SetPosition(1, _position[0]);
        _bottom.SetWidth(currWidth, currWidth);

        _position[2] = new Vector3(-dist, // верхняя граница
            _Y - _halfCurrWidth + dist, _Z);
        _position[3] = new Vector3(_X + dist, _Y - _halfCurrWidth + dist, _Z);
        _top.SetPosition(0, _position[2]);
        _top.SetPosition(1, _position[3]);
        _top.SetWidth(currWidth, currWidth);

        _position[4] = new Vector3(_halfCurrWidth - dist, -dist, _Z); // левая граница
        _position[5] = new Vector3(_halfCurrWidth - dist, _Y + dist, _Z);
        _left.SetPosition(0, _position[4]);
        _left.SetPosition(1, _position[5]);
        _left.SetWidth(currWidth, currWidth);

        _position[6] = new Vector3(_X - _halfCurrWidth + dist, -dist, _Z); // правая граница
        _position[7] = new Vector3(_X - _halfCurrWidth + dist, _Y + dist, _Z);
        _right.SetPosition(0, _position[7]);
        _right.SetPosition(1, _position[6]);
        _right.SetWidth(currWidth, currWidth);
    }

    public bool CameraDepend = false; // создавать ли UV по текущей позиции камеры

    // setting UV map for every border
    [SerializeField]
    protected Transform BattleCameraController;

    private void SetUV () {
        // Dividing by movementMod makes the texture scroll slower than the camera moves, and the
        // vertical value is halved again.
        _material.SetFloat("_Cam_X", (BattleCameraController.transform.position.x) / movementMod);
        _material.SetFloat("_Cam_Y", (BattleCameraController.transform.position.y) / movementMod / 2);
    }
}
