/*
 * Shows one progress bar with a progress/max label, headed by an entity icon or, for
 * EntityType.None, by a title that falls back to a localized default.
 */
using System;
using UnityEngine;
using AstroLords.Domain.Destinations;

public class ProgressbarView : MonoBehaviour
{
    [SerializeField]
    private UISlider _progressbar;

    [SerializeField]
    private UILabel _progressLabel;

    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private UISprite _ico;

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Init(int progress, int maxProgress, EntityType entity, string title)
    {
        gameObject.SetActive(true);
        // Float division: progress 3 of 4 gives a slider value of 0.75 and the label 3/4, while a
        // maxProgress of 0 yields infinity or NaN rather than an exception.
        _progressbar.sliderValue = (float)progress / maxProgress;
        _progressLabel.text = String.Format("{0}/{1}", progress, maxProgress);
        if (entity != EntityType.None)
        {
            _ico.gameObject.SetActive(true);
            AtlasManager.SetEntityIcon(_ico, entity);
            _titleLabel.gameObject.SetActive(false);
        }
        else
        {
            _ico.gameObject.SetActive(false);
            _titleLabel.gameObject.SetActive(true);
            if (!String.IsNullOrEmpty(title))
            {
                _titleLabel.text = title;
            }
            else
            {
                _titleLabel.text = AstroLordsLocalization.getValue("MISSIONS_PROGRESS_TITLE");
            }
        }
    }
}
