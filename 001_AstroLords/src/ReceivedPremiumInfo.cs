/*
 * GiftInfo pairs a gift category, parsed from its string name in command data, with a type string.
 * InventoryInfo carries no data.
 */
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords;

public class GiftInfo
{
  public readonly GiftCategory category;
  public readonly string type;

  public GiftInfo(CommandData data)
  {
    category = EnumUtils.parse<GiftCategory>(data.GetString("category"));
    type = data.GetString("type");
  }

  public GiftInfo(GiftCategory category, string type)
  {
    this.category = category;
    this.type = type;
  }
}

public sealed class InventoryInfo
{
  public InventoryInfo()
  {
  }
}
