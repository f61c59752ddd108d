/*
 * A gift shown on a profile, holding the sender, text and timestamp. Its GiftInfo category and
 * type build the localization keys for the icon and name, and the picture URL.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Commands;
using AstroLords.Player;
using Assets.Scripts.AstroLords;

public class ProfileGift : ICommandAdapter
{
  public long date;
  public string text;
  public string senderUserName;
  private GiftInfo _giftInfo;

  public ProfileGift(string sender, string type, GiftCategory category, string text, long sendTime)
  {
    date = sendTime;
    this.text = text;
    senderUserName = sender;
    _giftInfo = new GiftInfo(category, type);
  }

  public ProfileGift(CommandData data)
  {
    ApplyCommandData(data);
  }

  public void ApplyCommandData(CommandData data)
  {
    date = data.GetLong("time");
    text = data.GetString("text");
    // Sender names are upper-cased, the same way ProfileData stores player names.
    senderUserName = data.GetString("username").ToUpper();
    // Without an "info" block, _giftInfo keeps its previous value. That value is null for a gift
    // built from command data, and the name, icon and picture properties all read it.
    if (data.ContainsKey("info"))
    {
      _giftInfo = new GiftInfo(data.GetCommandData("info"));
    }
  }

  public string SpriteName
  {
    get
    {
      return AstroLordsLocalization.getFormat("PROFILE_GIFTS_{0}_{1}_ICON", _giftInfo.category.ToString(),
        _giftInfo.type);
    }
  }

  public string Name
  {
    get
    {
      return AstroLordsLocalization.getFormat("PROFILE_GIFTS_{0}_{1}_NAME", _giftInfo.category.ToString(),
        _giftInfo.type);
    }
  }

  public string PicURL
  {
    get
    {
      return ProfileConfigGiftInfo.GetPicURL(_giftInfo.category, _giftInfo.type);
    }
  }
}
