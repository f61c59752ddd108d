/*
 * Serializable abstract base that holds a science entry's level and name, while each subclass
 * supplies the maximum level.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Player;

namespace AstroLords.Domain
{
  [Serializable]
  public abstract class BaseScienceInfo
  {

    public int level;

    public string name;
    public abstract int maxLevel { get; }
  }
}
