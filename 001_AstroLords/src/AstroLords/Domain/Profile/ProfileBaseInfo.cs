/*
 * Profile subclass of BaseInfo that passes its command data straight to the base constructor.
 */
using Astrolords.Datatypes;
using AstroLords.Domain.Base;

namespace AstroLords.Domain.Profile
{
  public class ProfileBaseInfo : BaseInfo
  {
    public ProfileBaseInfo(CommandData data) : base(data)
    {
    }
  }
}
