/*
 * Shows a captain's free skill points, three skill trees and action buttons, and redraws them
 * whenever the observed LordInfo notifies its observers. SetObservedCaptain moves the observer
 * registration from the previous lord to the new one and then redraws. OnEnable and OnDisable add
 * and remove that registration, so the view is subscribed only while it is active. UpdateView
 * passes the lord and each category's showable tree to its own SkillTreeView. Reset and dismiss
 * clicks go to GeneralController, and a confirmed dismissal closes the popup.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class CaptainSkillsView : MonoBehaviour, IObserver {

  [SerializeField] private SkillTreeView _weaponSkills;
  [SerializeField] private SkillTreeView _leadershipSkills;
  [SerializeField] private SkillTreeView _pilotingSkills;
  [SerializeField] private UILabel _freeSkillPoints;
  [SerializeField] private GameObject _actionButtonsParent;
  [SerializeField] private List<GameObject> _hideOnNotControlledCap;

  private LordInfo _observedLord;

  /// <summary>
  /// Returns -1 when no captain is observed.
  /// </summary>
  public long ShownCaptainId {
    get {
      return _observedLord != null ? _observedLord.Id : -1;
    }
  }

  public void SetObservedCaptain(LordInfo shownLord) {
    // The old lord is unsubscribed before the field is replaced, so it stops redrawing this view.
    // When the new lord is null, UpdateView is skipped because it dereferences _observedLord.
    if (_observedLord != null) {
      _observedLord.RemoveObserver(this);
    }

    if (shownLord != null) {
      shownLord.AddObserver(this);
    }

    _observedLord = shownLord;
    InitView();
    if (_observedLord != null) {
      UpdateView();
    }
  }

  private void OnEnable() {
    if (_observedLord != null) {
      _observedLord.AddObserver(this);
    }
    if (_observedLord != null) {
      UpdateView();
    }
  }

  private void OnDisable() {
    if (_observedLord != null) {
      _observedLord.RemoveObserver(this);
    }
  }
  
  private void UpdateView() {
    if (_freeSkillPoints != null) {
      _freeSkillPoints.text = _observedLord.freeSkillPoints.ToString();
    }

    if (_actionButtonsParent != null) {
      // Action buttons appear only when the current player owns this captain and equipping is
      // allowed.
      _actionButtonsParent.SetActive(_observedLord.PlayerId == PlayerModel.CurrPlayer.Id &&
                                     _observedLord.EquippingAllowed);
    }

    _weaponSkills.Show(_observedLord, _observedLord.ShowableWeaponSkills, TreeSkillCategory.WEAPON);
    _leadershipSkills.Show(_observedLord, _observedLord.ShowableLeadershipSkills, TreeSkillCategory.LEADERSHIP);
    _pilotingSkills.Show(_observedLord, _observedLord.ShowablePilotSkills, TreeSkillCategory.PILOT);

    // These objects follow EquippingAllowed alone, whoever owns the captain.
    foreach (var go in _hideOnNotControlledCap) {
      go.SetActive(_observedLord.EquippingAllowed);
    }
  }
  
  private void InitView() {
  }

  public void OnResetSkillsClicked() {
    GeneralController.ResetSkillsPressed(_observedLord);
  }

  public void OnFireCaptainClicked() {
    GeneralController.DismissPressed(_observedLord, OnDismissResponse);
  }

  /// <summary>
  /// If the dismissal is not confirmed, the popup stays open.
  /// </summary>
  private void OnDismissResponse(bool dismissed) {
    if (dismissed) {
      PopUpController.Instance.closePopup();
    }
  }

  /// <summary>
  /// Any notification redraws the whole view.
  /// </summary>
  void IObserver.UpdateData(IObservable data) {
    UpdateView();
  }
}
