/*
 * BuffInfo variant for science buildings. Its display name joins the localized building title with
 * the buff value formatted with no decimals, and its separate value text is always empty.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.ScienceBuilding;
using AstroLords.Player;
using Assets.Scripts.AstroLords;

namespace AstroLords.Domain.Science
{
  public class ScienceBuildingBuffInfo : BuffInfo
  {
    public ScienceBuildingBuffInfo(string name, int buffValue) : base(name, buffValue)
    {
    }

    public override string getLocalizedName
    {
      get { return string.Format("{0} {1:N0}", AstroLordsLocalization.getFormat("CURRENTBUILDING_{0}_TITLE", this.name), buffValue); }
    }

    public override string getBuffValue
    {
      get { return string.Empty; }
    }
  }
}
