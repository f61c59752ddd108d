/*
 * Holds a player's name, email and avatar id. It is built either from raw values or from the
 * nested "data" block of a command, and can be refreshed in place from another instance.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain.Profile
{
  public sealed class PersonalData
  {
    public string Name { get; private set; }
    public string Email { get; private set; }
    public string AvatarId { get; private set; }

    public PersonalData(string name, string email, string avatarId)
    {
      UpdateData(name, email, avatarId);
    }

    public PersonalData(CommandData data)
    {
      CommandData commandData = data.GetCommandData("data");
      UpdateData(commandData.GetString("name"), commandData.GetString("email"), commandData.GetString("avatar"));
    }

    private void UpdateData(string name, string email, string avatarId)
    {
      // The name is stored upper-cased, so a null name throws here.
      Name = name.ToUpper();
      Email = email;
      AvatarId = avatarId;
    }

    public void UpdateFrom(PersonalData personalData)
    {
      UpdateData(personalData.Name, personalData.Email, personalData.AvatarId);
    }
  }
}
