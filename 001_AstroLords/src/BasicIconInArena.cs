using Arena.UI;
using Assets.Scripts.AstroLords.Config;
using Battle;
using UnityEngine;

public class BasicIconInArena : MonoBehaviour
{
    [SerializeField]
    protected UISprite _commonObject;

    protected Vector3 _worldPos;

    [SerializeField]
    protected Color _commonHoverColor;

    [SerializeField]
    protected Color _commonColor;

    [SerializeField]
    private GameObject _playersAtArenaCountParent;

	[SerializeField]
	private UILabel _totalPlayersLabel;

    private float _pixelSizeAdjustment;

    [SerializeField]
    private float _zScale = 1f;
    [SerializeField]
    private float _zShift = 1200f;

    protected virtual void Update()
    {
        if (Camera.main == null)
        {
            return;
        }
        // Projects the world anchor to the viewport, centres it at 0,0, and scales to NGUI pixels,
        // e.g. viewport x 0.75 on a 1000 px camera with adjustment 1 gives x 250.
        var pos = Camera.main.WorldToViewportPoint(_worldPos);
        pos.x -= 0.5f;
        pos.y -= 0.5f;
        pos.x *= UICamera.mainCamera.pixelWidth * _pixelSizeAdjustment;
        pos.y *= UICamera.mainCamera.pixelHeight * _pixelSizeAdjustment;
        // Depth is pushed back by _zShift so icons order by camera distance.
        pos.z = _zShift + pos.z*_zScale;
        transform.localPosition = pos;
    }

	#region [MonoBehaviour implementation]

	private void OnEnable()
	{
        // Pixel adjustment is read once per enable; with no UIRoot it stays 0 and icons collapse
        // to the centre.
        if (UIRoot.list != null && UIRoot.list.Count > 0)
        {
            _pixelSizeAdjustment = UIRoot.list[0].GetPixelSizeAdjustment(Screen.height);
        }
        ArenaModel.OnBattlesChanged += UpdateStatistics;
	}

	private void OnDisable()
	{
		ArenaModel.OnBattlesChanged -= UpdateStatistics;
	}

	#endregion [MonoBehaviour implementation]

	#region [Intenal methods]

	private void UpdateStatistics()
	{
        // Deferred one frame so the statistics reflect the battle change that raised the event.
        MonoBehaviourInstance.ExecuteAtNextFrame(() => {
		    var total = BattleStatisticManager.ReturnTotalQuantity ();

		    if (_playersAtArenaCountParent != null)
		    {
			    _playersAtArenaCountParent.SetActive (total > 0);
		    }

		    if (_totalPlayersLabel != null)
		    {
			    _totalPlayersLabel.text = total.ToString ();
		    }
		});
	}

	#endregion [Intenal methods]

	public void SetBossCardWorldPos(int index)
    {
        _worldPos = ArenaButtons.GetBattleIconPosition(index);
    }

    /// <summary>
    /// Fixed anchor 50 units above the station centre, using the same -1000 x shift as the battle
    /// ring.
    /// </summary>
    public void SetCreateBattleWorldPos()
    {
        _worldPos = Vector3.up * 50;

        _worldPos = new Vector3(_worldPos.x - 1000, _worldPos.y, _worldPos.z);
    }

    protected virtual void OnMouseEnter()
    {
        _commonObject.color = _commonHoverColor;

    }

    protected virtual void OnMouseExit()
    {
        _commonObject.color = _commonColor;
    }
}
