using AstroLords.Domain;

/// <summary>
/// Skill slot class
/// </summary>
public class SkillSlot : UnityEngine.MonoBehaviour
{
    /// <summary> skill info</summary>  
    private SkillInfo _skill;
    /// <summary> science info</summary>  
    private ScienceInfo _science;

    /// <summary>Skill icon sprite</summary>
    [UnityEngine.SerializeField] private UISprite _skillIco;
    /// <summary>Skill level label</summary>
    [UnityEngine.SerializeField] private UILabel _skillLevelLabel;
    /// <summary>Science icon object</summary>
    [UnityEngine.SerializeField] private UnityEngine.GameObject _scienceIcon;
    
    //Varible defines what class is used for slot: SkillInfo or ScienceInfo
    private bool IsSkill;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Set the skill slot.
    /// </summary>
    /// <param name="skillInfo">skill</param>
    public void Init(SkillInfo skillInfo)
    {
        if (skillInfo == null)
        {
            return;
        }

        // Only the skill Init touches _scienceIcon.
        _scienceIcon.SetActive(false);
        IsSkill = true;
        _skill = skillInfo;
        _skillIco.spriteName = skillInfo.GetLocalizedPicName(false);
        // Example: level 3 of a skill with 5 config levels shows the LEVEL text, then "3/5" on a
        // new line.
        _skillLevelLabel.text = AstroLordsLocalization.getValue("LEVEL") + "\n" + _skill.Level.ToString() + "/" + _skill.GetConfig().Levels.Count.ToString();
    }

    /// <summary>
    /// Set the skill slot.
    /// </summary>
    /// <param name="scienceInfo">science</param>
    public void Init(ScienceInfo scienceInfo)
    {
        if (scienceInfo == null)
        {
            return;
        }

        IsSkill = false;
        _science = scienceInfo;
        _skillIco.spriteName = scienceInfo.getLocalizedPictureName;
        _skillIco.MakePixelPerfect();
        // Science icons are made pixel-perfect, clamped to 74x64 and raised 12 units. Skill icons
        // keep their current size and position.
        NGUIUtils.ClampSpriteScaleRelatively(_skillIco, 74, 64);
        GameObjectUtils.setLocalYPosition(_skillIco.transform, 12);
        _skillLevelLabel.text = AstroLordsLocalization.getValue("LEVEL") + "\n" + scienceInfo.level + "/" + scienceInfo.maxLevel;
    }

    /// <summary>
    /// Called when click.
    /// </summary>
    public void OnClick()
    {
        // IsSkill follows the last Init that got non-null input and picks the info popup to open.
        if (IsSkill)
        {
            HireLordView.ShowSkillInfo(_skill.GetConfig(), _skill.Level);
        }
        else
        {
            AstroLords.UI.GeneralInfoPopup.ShowScienceInfo(_science);
        }
    }
}
