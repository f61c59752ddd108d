/*
 * Fills one row of starbase statistics from a stat buff. The row shows the buff's localized name,
 * an icon from its statistics category, the buff's value text, and a limits text built from a
 * BuffConfig made with the buff's name.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Player;
using System.Text;
using UnityEngine;

public class StarBaseStatItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _descriptionLabel;
    [SerializeField]
    private UILabel _improveLabel;
    [SerializeField]
    private UILabel _valueLabel;
    [SerializeField]
    private UILabel _limitLabel;
    [SerializeField]
    private UISprite _statIcon;

    void Start()
    {
    }

    void Update()
    {
    }

    public void SetItemInStarBaseStatistic(StatInfo info, StatBuffInfo eachBuff)
    {
        _improveLabel.text = eachBuff.getLocalizedName;

        StringBuilder stringBuilder = new StringBuilder();

        float buffValue = 0;
        // Each link's title goes on its own line, the last one included, because AppendLine ends
        // every title with a line break.
        foreach (StatBuffLinkInfo statLinkInfo in eachBuff.links)
        {
            stringBuilder.AppendLine(statLinkInfo.getTitle);
            buffValue += statLinkInfo.buff.buffValue;
        }
        _statIcon.spriteName = eachBuff.statisticsCategoryPicture;
        _descriptionLabel.text = stringBuilder.ToString();
        _valueLabel.text = eachBuff.getBuffValue;
        BuffConfig buffConfig = new BuffConfig(eachBuff.name);
        _limitLabel.text = BuffConfig.GetLocalizedBuffLimitsForBuff(buffConfig);
    }
}
