/*
 * Fills one row of the rating table from a RatingRecord: the position number, the avatar, the
 * statistic for the active tab, the clan name or a localized placeholder, the location text, the
 * highlight and an alternating background alpha.
 */
using UnityEngine;

using AstroLords.Domain.Base;
using AstroLords.Tutorial;

public class RatingRecordView : MonoBehaviour
{
    [SerializeField] private UILabel _index;
    [SerializeField] private AvatarView _avatarView;
    [SerializeField] private UILabel _tabRow;
    [SerializeField] private UILabel _clanName;
    [SerializeField] private UILabel _coordinates;
    [SerializeField] private GameObject _highlightSprite;
    [SerializeField] private TweenAlpha _sBackground;
    /// <summary>
    /// Alpha on the 0–1 scale, written as byte values 100 and 200 divided by 255.
    /// </summary>
    [SerializeField] private float _evenRowBackgroundAlpha = 100f / 255;
    [SerializeField] private float _oddRowBackgroundAlpha = 200f / 255;

    public void Show(int ind, AstroLords.UI.Rating.RatingRecord record,
                     AstroLords.UI.Rating.RatingView.TabEnum shownRatingTab,
                     bool highlighted)
    {
        _index.text = ind.ToString();
        _avatarView.SetUser(record.PlayerName);
        // TutorialControl is optional on the avatar object; when it is present it receives the
        // player's name.
        TutorialControl tutorialControl = _avatarView.GetComponent<TutorialControl>();

        if (tutorialControl != null)
        {
            tutorialControl.Name = record.PlayerName;
        }

        // A tab not listed here leaves _tabRow with the text it had before.
        switch (shownRatingTab)
        {
            case AstroLords.UI.Rating.RatingView.TabEnum.AliensDestroyed:
                _tabRow.text = record.DestroyedAlienBasesNum.ToString();
                break;
            case AstroLords.UI.Rating.RatingView.TabEnum.Generals:
                _tabRow.text = record.SummLordsLevels.ToString();
                break;
            case AstroLords.UI.Rating.RatingView.TabEnum.Overall:
                // The float score is cut toward zero, so 1234.9 shows as 1234.
                _tabRow.text = ((long)record.RatingOverall).ToString();
                break;
            case AstroLords.UI.Rating.RatingView.TabEnum.Robberies:
                _tabRow.text = record.EnemyBaseSuccessfulAttacksNum.ToString();
                break;
            case AstroLords.UI.Rating.RatingView.TabEnum.Victories:
                _tabRow.text = record.ArenaWinsNum.ToString();
                break;
        }

        if (string.IsNullOrEmpty(record.ClanName))
        {
            _clanName.text = AstroLordsLocalization.getValue("PROFILE_NO_CLAN");
        }
        else
        {
            _clanName.text = record.ClanName;
        }

        // Longitude is passed before latitude.
        _coordinates.text = BaseLocationInfo.GetLocationString(record.Longitude, record.Lattitude);

        _highlightSprite.SetActive(highlighted);
        // An even ind gets alpha 100/255 and an odd ind gets 200/255, so consecutive rows
        // alternate.
        _sBackground.alpha = ind % 2 == 0 ? _evenRowBackgroundAlpha : _oddRowBackgroundAlpha;
    }
}
