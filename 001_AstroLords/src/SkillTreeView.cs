/*
 * Renders one category of a captain's skill tree in one of two layouts: a fixed grid of up to
 * seven skills, or a five-skill window with prev and next buttons. Show chooses the scrolled
 * layout only when the lord has a special skill index for the category and a scrolled parent is
 * assigned. Both layouts reuse pooled SkillView instances through AppUtils.AdjustViewsCount.
 * _scrollShift is the index of the first skill in the window. OnEnable resets it to -1, which
 * makes the next scrolled update compute a starting position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Base;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Config.Warships;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Tutorial;
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;

public class SkillTreeView : MonoBehaviour {

  /// <summary>
  /// Width of the scrolled window.
  /// </summary>
  private const int ScrollItemsSize = 5;

  [SerializeField] private UILabel _spentSkills;
  [SerializeField] private SkillView _skillViewPrefab;
  [SerializeField] private UIGrid _skillsGrid;
  
  [SerializeField] private GameObject _notScrolledParent;
  [SerializeField] private UIGrid _skillsGridScrolled;
  [SerializeField] private UIButton _prevButton;
  [SerializeField] private UIButton _nextButton;
  [SerializeField] private GameObject _scrolledParent;

  private int _scrollShift;
  private List<SkillView> _skillViews = new List<SkillView>();
  private List<SkillView> _skillViewsScrolled = new List<SkillView>();
  private LordInfo _lord;
  private TreeSkillInfo _skillsTree;
  private TreeSkillCategory _category;

  private void OnEnable() {
    // The -1 sentinel makes UpdateScrolledView place the window around the lord's best piloting
    // skill.
    _scrollShift = -1;
  }
  
  public void Show(LordInfo lord, TreeSkillInfo skillsTree, TreeSkillCategory category) {
    _lord = lord;
    _skillsTree = skillsTree;
    _category = category;
    if (_spentSkills != null) {
      _spentSkills.text = skillsTree.SpentSkillPoints.ToString();
    }
    // The prefab is only a template for cloning, so it is kept hidden.
    _skillViewPrefab.gameObject.SetActive(false);

    var specialIdnInd = LordInfo.GetSpecialSkillInd(lord, category);
    // A special index of -1 means there is no special skill, so the fixed grid is used.
    if (specialIdnInd == -1 || _scrolledParent == null) {
      ShowNotScrolledView();
    } else {
      ShowScrolledView();
    }
  }

  private void ShowScrolledView() {
    // This assumes _notScrolledParent is assigned whenever _scrolledParent is.
    _notScrolledParent.SetActive(false);
    _scrolledParent.SetActive(true);
    UpdateScrolledView();
  }

  private void ShowNotScrolledView() {
    if (_notScrolledParent != null) {
      _notScrolledParent.SetActive(true);
      if (_scrolledParent != null) {
        _scrolledParent.SetActive(false);
      }
    }

    // At most seven skills fit this layout, and later skills are not shown.
    var skillsCount = Mathf.Min(7, _skillsTree.skills.Count);
    AppUtils.AdjustViewsCount(_skillViews, _skillsGrid.gameObject, _skillViewPrefab, skillsCount);
    for (int i = 0; i < skillsCount; i++) {
      _skillsTree.skills[i].lord = _lord;
      _skillViews[i].Show(_skillsTree.skills[i]);
      _skillViews[i].transform.localScale = Vector3.one * 0.9f;
    }

    _skillsGrid.Reposition();
  }

  /// <summary>
  /// The window shrinks when the tree has fewer than five skills.
  /// </summary>
  private int ShownSkillsCount {
    get { return Mathf.Min(ScrollItemsSize, _skillsTree.skills.Count); }
  }

  private void UpdateScrolledView() {
    // The shift increases until the special skill sits at window position 1 or lower, or until the
    // window reaches the end. For example, with special index 6 and ten skills, the shift stops at
    // 5 and the skill is at position 1. With eight skills, the shift is capped at 3 and the skill
    // is at position 3.
    if (_scrollShift == -1) {
      var specialSkillInd = _lord.BestPilotingSkill.SkillIndInTree;
      while (true) {
        _scrollShift++;
        var selectedInd = specialSkillInd - _scrollShift;
        if (selectedInd < 2) {
          break;
        }
        if (_scrollShift >= _skillsTree.skills.Count - ShownSkillsCount) {
          break;
        }
      }
    }

    AppUtils.AdjustViewsCount(_skillViewsScrolled, _skillsGridScrolled.gameObject, _skillViewPrefab, ShownSkillsCount);
    for (int i = 0; i < ShownSkillsCount; i++) {
      // The lord is set on the same skill the view shows, skills[i + _scrollShift].
      _skillsTree.skills[i + _scrollShift].lord = _lord;
      _skillViewsScrolled[i].Show(_skillsTree.skills[i + _scrollShift]);
      _skillViewsScrolled[i].transform.localScale = Vector3.one * 0.9f;
    }

    // With ten skills, valid shifts run from 0 to 5. Prev is enabled above 0, and next is enabled
    // below 5.
    _prevButton.isEnabled = _scrollShift > 0;
    _nextButton.isEnabled = _scrollShift < _skillsTree.skills.Count - ShownSkillsCount;
  }

  public void OnPrevPressed() {
    // The value is clamped, so pressing at either edge only redraws.
    _scrollShift = Mathf.Max(0, _scrollShift - 1);
    UpdateScrolledView();
  }

  public void OnNextPressed() {
    // When the tree has five skills or fewer, the upper bound is 0 and the window cannot move.
    _scrollShift = Mathf.Min(_skillsTree.skills.Count - ShownSkillsCount, _scrollShift + 1);
    UpdateScrolledView();
  }
}
