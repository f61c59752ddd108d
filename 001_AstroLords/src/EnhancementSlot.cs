/*
 * Wraps an enhancement card (improve, artifact or officer) as a slot entry flagged for applying or
 * removing, and derives localization keys and a title from the card and that flag. Duration, end
 * time, formatted delay and in-use state are read by casting the wrapped card to DurableCardModel.
 * The card type is captured once in the constructor, so EnhancementCardType does not follow later
 * changes to the wrapped card.
 */
using AstroLords.Site.Datatypes;
using Astrolords.Datatypes;
using System;
using AstroLords.Cards;

[Obsolete]
public class EnhancementSlot : CardModel
{
    public readonly bool isApply;
    public readonly CardModel enhancement;
    private readonly EntityType _cardType;

    public EnhancementSlot(CardModel enhancement, bool isApply) : base(enhancement)
    {
        this.isApply = isApply;
        this.enhancement = enhancement;
        this._cardType = enhancement.EnhancementCardType;
    }

    /// <summary>
    /// Clone copies the wrapped card through its own Clone and keeps the same isApply flag.
    /// </summary>
    public override CardModel Clone()
    {
        return new EnhancementSlot(enhancement.Clone(), isApply);
    }

    public String slotTitleKey
    {
        // Example: with isApply true and card type Artifact, the key is
        // "HANGAR_USE_IT_Artifact_TITLE", because the enum is formatted by its name.
        get { return String.Format("HANGAR_{0}_IT_{1}_TITLE", appliedName, EnhancementCardType); }
    }

    public String actionTitleKey
    {
        get { return String.Format("HANGAR_{0}_BUTTON_TITLE", appliedName); }
    }

    private String appliedName
    {
        get { return isApply ? "USE" : "UNUSE"; }
    }

    public override EntityType EnhancementCardType
    {
        get
        {
            return _cardType;
        }
    }

    public DateTime delayTime
    {
        get
        {
            // Duration is passed to DateTime as a tick count, so the result is that span measured
            // from DateTime's zero point.
            return new DateTime((enhancement as DurableCardModel).Duration);
        }
    }

    public string getFormatedDelayTime
    {
        get { return (enhancement as DurableCardModel).GetFormatedDelayTime; }
    }

    public bool isActivated
    {
        get { return (enhancement as DurableCardModel).IsInUse; }
    }

    public override String title
    {
        get
        {
            // Improve and Artifact use their own key prefixes, and every other card type falls
            // back to the officers key.
            switch (_cardType)
            {
                case EntityType.Improve:
                    return AstroLordsLocalization.getFormat("improves_{0}_title", name);
                case EntityType.Artifact:
                    return AstroLordsLocalization.getFormat("artifacts_{0}_title", name);
                default:
                    return AstroLordsLocalization.getFormat("officers_{0}_title", name);
            }
        }
    }

    public Int64 GetEndTime
    {
        get
        {
            return (enhancement as DurableCardModel).EndTime;
        }
    }

    public Int64 GetDuraction
    {
        get
        {
            return (enhancement as DurableCardModel).Duration;
        }
    }

    public override bool CanBeEquipped
    {
        get
        {
            // Always false, so these slots are never offered for equipping.
            return false;
        }
    }
}
