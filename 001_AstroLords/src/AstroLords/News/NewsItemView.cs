/*
 * Draws one row of the news list, showing an item's date, title and list icon, a frame when
 * selected and a marker when unread. A click on the row goes to the news window unless the row is
 * already selected.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.News
{
  public class NewsItemView : MonoBehaviour
  {
    [SerializeField]
    ConfigurableSpriteView _iconView;
    [SerializeField]
    UILabel _date;
    [SerializeField]
    UILabel _text;
    [SerializeField]
    UISprite _activeFrame;
    [SerializeField]
    UISprite _notViewedFrame;

    bool _isSelected;

    public void UpdateView(NewsItemModel newsItemModel, bool isSelected, bool isViewed)
    {
      // Date holds a tick value that AppGlobalVariables converts to a DateTime, printed as
      // dd/MM/yyyy.
      System.DateTime requestSendTime = AppGlobalVariables.GetDateFromTicks(newsItemModel.Date);
      _date.text = requestSendTime.ToString("dd/MM/yyyy");
      _text.text = newsItemModel.Title;
      if (newsItemModel.IconInList != null)
        _iconView.Show(newsItemModel.IconInList);
      else
        _iconView.Clear();

      SetState(isSelected, isViewed);
    }

    public void SetState(bool isSelected, bool isViewed)
    {
      // Unity's == treats a destroyed object as null, so calls that reach a destroyed row do
      // nothing.
      if (this == null || _activeFrame == null || _notViewedFrame == null)
        return;

      _isSelected = isSelected;
      _activeFrame.gameObject.SetActive(isSelected);
      _notViewedFrame.gameObject.SetActive(!isViewed);
    }

    public void OnClick()
    {
      if (_isSelected)
        return;

      NewsView.Instance.OnItemPressed(this);
    }
  }
}
