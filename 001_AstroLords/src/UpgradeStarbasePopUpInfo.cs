/*
 * An immutable pair of starbase info and base model, set once in the constructor and passed around
 * together.
 */
using Assets.Scripts.Base.Logic;
using AstroLords.Domain.Hangar.Starbase;

public class UpgradeStarbasePopUpInfo
{
    public readonly StarBaseInfo starbase;
    public readonly BaseModel baseModel;

    public UpgradeStarbasePopUpInfo(StarBaseInfo starbase, BaseModel baseModel)
    {
        this.starbase = starbase;
        this.baseModel = baseModel;
    }
}
