/*
 * Pages through battle tips in a popup. Each time it is enabled it starts again at the first tip.
 * Next and previous change the index, and UpdateView plays that tip's clip and sets a numbered
 * localized title. It also shows only the matching tip parent, shows either the next or the final
 * button, and hides the objects in _disabledOnChangeAnimation. The final button closes the popup.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class BattleTipsView : MonoBehaviour
{
	[SerializeField]
	private Animation _animation;
	[SerializeField]
	private UILabel _tipDescriptionLabel;
	[SerializeField]
	private UILabel _tipTitleLabel;
	[SerializeField]
	private List<AnimationClip> _tipsClips;
	private int _currentTip;
	[SerializeField]
	private GameObject _nextTipButton;
	[SerializeField]
	private GameObject _prevTipButton;
	[SerializeField]
	private GameObject _finalTipButton;
	[SerializeField]
	private List<GameObject> _disabledOnChangeAnimation;
	[SerializeField]
	private List<GameObject> _tipParents;
	private void OnEnable()
	{
		// Starting at -1 lets the shared next-tip path move to tip 0.
		this._currentTip = -1;
		this.OnNextTipClick();
	}
	public void OnNextTipClick()
	{
		this._currentTip++;
		this.UpdateView();
	}
	public void OnPrevTipClick()
	{
		this._currentTip--;
		this.UpdateView();
	}
	private void UpdateView()
	{
		this._animation.clip = this._tipsClips[this._currentTip];
		this._animation.Play();
		// The number in the title is 1-based, so tip index 2 shows "3"; the mobile UI uses its own
		// key.
		this._tipTitleLabel.text = ((!AppGlobalVariables.MobileUI) ? AstroLordsLocalization.getFormat("BATTLE_TIP_TITLE_{0}", new object[]
		{
			(this._currentTip + 1).ToString()
		}) : AstroLordsLocalization.getFormat("BATTLE_TIP_MOBIL_TITLE_{0}", new object[]
		{
			(this._currentTip + 1).ToString()
		}));
		// The previous button is hidden on the first tip, so the index cannot drop below 0 through
		// the buttons.
		this._prevTipButton.SetActive(this._currentTip > 0);
		this._nextTipButton.SetActive(false);
		this._finalTipButton.SetActive(false);
		if (this._tipParents != null)
		{
			for (int i = 0; i < this._tipParents.Count; i++)
			{
				this._tipParents[i].SetActive(i == this._currentTip);
			}
		}
		// With 3 clips, index 2 shows only the final button and indices 0 and 1 show only the next
		// button.
		this._nextTipButton.SetActive(this._currentTip != this._tipsClips.Count - 1);
		this._finalTipButton.SetActive(this._currentTip == this._tipsClips.Count - 1);
		if (this._disabledOnChangeAnimation != null)
		{
			foreach (GameObject current in this._disabledOnChangeAnimation)
			{
				current.SetActive(false);
			}
		}
	}
	public void OnFinalTipClick()
	{
		PopUpController.Instance.closePopup();
	}
}
