/*
 * Draws one skill cell: its title, icon, level, and at most one of four state overlays chosen from
 * premium, completed or accessible. It reads the captain from CaptainPopup.Instance, so that popup
 * must exist while cells are shown or clicked. A click opens SkillInfoView for this skill and that
 * captain.
 */
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Tutorial;
using Assets.Scripts.Datatypes;

public class SkillView : MonoBehaviour {

  [SerializeField] private UILabel _title;
  [SerializeField] private UILabel _level;
  [SerializeField] private UISprite _ico;
  [SerializeField] private GameObject _accessibleParent;
  [SerializeField] private GameObject _notAccessibleParent;
  [SerializeField] private GameObject _completedParent;
  [SerializeField] private GameObject _premiumParent;

  private SkillInfo _skill;
  
  public void Show(SkillInfo skill) {
    _skill = skill;

    // Premium applies only to piloting skills whose tree index maps to a premium ship for the
    // captain.
    var showPremium = skill.Category == TreeSkillCategory.PILOT &&
                      CaptainPopup.Instance.Captain.IsShipPremiumByInd(_skill.GetConfig().SkillIndInTree);
    _title.text = _skill.GetLocalizedTitle();
    _ico.spriteName = _skill.GetLocalizedPicName(showPremium);
    _level.text = _skill.Level.ToString();
    // For example, with three configured levels, a skill at level 3 counts as completed.
    bool done = _skill.Level >= _skill.GetConfig().Levels.Count;
    var accessible = _skill.Accessible;

    // Premium hides every other overlay. Otherwise completed takes priority over the accessible
    // and not-accessible overlays.
    _premiumParent.SetActive(showPremium);
    _completedParent.SetActive(!showPremium && done);
    _notAccessibleParent.SetActive(!showPremium && !done && !accessible);
    _accessibleParent.SetActive(!showPremium && !done && accessible);

    // TutorialControl is optional. When present, it is named after the skill.
    var controll = GetComponent<TutorialControl>();
    if (controll != null) {
      controll.Name = skill.Name;
    }
  }

  public void OnClick() {
    // The lord is reassigned to the popup's captain before the details open.
    _skill.lord = CaptainPopup.Instance.Captain;
    SkillInfoView.Show(_skill, CaptainPopup.Instance.Captain);
  }
}
