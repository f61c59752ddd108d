/*
 * Reads a union base's counters from command data. Spy and processed-production quantity/capacity
 * pairs come from optional nested blocks, and building, lord and incoming-attack counts come from
 * the top level. The pairs are also formatted as "current/limit" text.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Profile
{
  public class ProfileUnionBaseInfo : ProfileBaseInfo
  {
    public readonly int spiesQuantity;
    public readonly int spiesCapacity;
    public readonly int productionsQuantity;
    public readonly int productionsCapacity;
    public readonly int processedBuildingsNumber;
    public readonly int lordsNumber;
    public readonly int inputAttacksNumber;

    public ProfileUnionBaseInfo(CommandData data) : base(data)
    {
      // When the "spies" block is absent, both spy fields stay 0 and the text reads "0/0"; the
      // production block behaves the same way.
      if (data.ContainsKey("spies"))
      {
        CommandData spies = data.GetCommandData("spies");
        spiesQuantity = spies.GetInt("quantity");
        spiesCapacity = spies.GetInt("capacity");
      }
      if (data.ContainsKey("processedProductions"))
      {
        CommandData processedProductions = data.GetCommandData("processedProductions");
        productionsQuantity = processedProductions.GetInt("quantity");
        productionsCapacity = processedProductions.GetInt("capacity");
      }
      // Unlike the nested blocks, these three keys are read without a presence check.
      processedBuildingsNumber = data.GetInt("processedBuildings");
      lordsNumber = data.GetInt("lords");
      inputAttacksNumber = data.GetInt("inputAttacks");
    }

    public string GetSpiesCurrentAndLimit
    {
      // For example, quantity 3 and capacity 5 give "3/5".
      get { return string.Format("{0}/{1}", spiesQuantity, spiesCapacity); }
    }
        
    public string GetProductionCurrentAndLimit
    {
      get { return string.Format("{0}/{1}", productionsQuantity, productionsCapacity); }
    }
  }
}
