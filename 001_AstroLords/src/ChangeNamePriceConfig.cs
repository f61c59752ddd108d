using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using static BaseLogic.ProductConfig;

/// <summary>
/// The price of renaming (a lord, the user or an asteroid), read from the config that holds it:
/// a cheaper price once the required sciences are studied, a dearer one before.
/// </summary>
public class ChangeNamePriceConfig
{
    public List<ScienceRequirementsForProduct> ScienceRequirements { get; private set; }
    public EntityContainer PriceWithScience { get; private set; }
    public EntityContainer PriceWithoutScience { get; private set; }

    public ChangeNamePriceConfig(CommandData data)
    {
        ScienceRequirements = new List<ScienceRequirementsForProduct>();
        var requirements = data.GetArray("changeNameScienceRequirements", null);
        if (requirements != null)
        {
            foreach (CommandData requirement in requirements)
                ScienceRequirements.Add(new ScienceRequirementsForProduct(requirement));
        }

        var priceWithoutScience = data.GetCommandDataOrNull("changeNamePrice");
        PriceWithoutScience = priceWithoutScience != null ? new EntityContainer(priceWithoutScience) : new EntityContainer(false);
        var priceWithScience = data.GetCommandDataOrNull("changeNamePriceWithScience");
        PriceWithScience = priceWithScience != null ? new EntityContainer(priceWithScience) : PriceWithoutScience;
    }
}
