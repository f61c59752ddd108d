/*
 * Serializable science buff with a name, a type and a float amplifier, built either directly or
 * from command data. Its value renders as signed text, or as a localized "does not work" message
 * when the buff is inactive.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords;

namespace AstroLords.Domain
{
  [Serializable]
  public class ScienceBuff
  {
    public readonly string type;
    public readonly string name;
    public float buffValue;

    /// <summary>
    /// Defaults to true, and only the command-data constructor can change it, and only when
    /// "isActive" is present.
    /// </summary>
    public readonly bool isActive = true;

    private ScienceBuff()
    {
    }

    public ScienceBuff(string name, float buffValue, string type)
    {
      this.name = name;
      this.buffValue = buffValue;
      this.type = type;
    }

    public ScienceBuff(CommandData data)
    {
      name = data.GetString("namePredicate");
      buffValue = data.GetFloat("amplifierValue");
      type = data.GetString("type");
      if (data.ContainsKey("isActive"))
        isActive = data.GetBool("isActive");
    }

    public string getBuffValue
    {
      get
      {
        // For example, an active buff of 2.5 yields StringUtils.signByValue(2.5) followed by
        // "2.5", because N1 keeps one decimal.
        return isActive
          ? string.Format("{0}{1:N1}", StringUtils.signByValue(buffValue), buffValue)
          : AstroLordsLocalization.getValue("SCIENCE_DOES_NOT_WORK");
      }
    }
  }
}
