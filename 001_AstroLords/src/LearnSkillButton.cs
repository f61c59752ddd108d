/*
 * Enables the button by the skill's learnable flag, and for closed skills switches off every child
 * sprite and label renderer while leaving their objects active.
 */
using UnityEngine;

public class LearnSkillButton : DataButtonObserverBehaviour
{
    protected override void DataHasChanged(string key, object data)
    {
        AstroLords.Domain.SkillInfo skill = data as AstroLords.Domain.SkillInfo;

        GetComponent<UIButton>().isEnabled = skill.IsLearnable;
       
        UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
        foreach (UISprite s in sprites)
            s.enabled = !skill.isClosed;

        UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
        foreach (UILabel l in labels)
            l.enabled = !skill.isClosed; 
        
        // The base handler runs after the visuals are set.
        base.DataHasChanged(key, data);
    }
}
