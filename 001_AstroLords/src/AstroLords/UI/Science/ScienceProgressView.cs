/*
 * Drives a progress slider each frame from the learning progress of the science being studied.
 */
using AstroLords.Buffs;
using AstroLords.Services;
using AstroLords.UI.Science;
using AstroLords.Domain;

using UnityEngine;

namespace AstroLords.UI.Science
{
	public class ScienceProgressView : MonoBehaviour {

	    [SerializeField]
	    private UISlider _scienceProgress;

	    void Update () {
		    float progress = GetShownProgress();
		    // Both the -1 returned when nothing is studied and a finished value of 1 or more hide
		    // the slider.
		    if (progress <= 0 || progress >= 1) {
		        _scienceProgress.gameObject.SetActive(false);
		    } else {
		        // The slider is reactivated only when it is inactive, so SetActive is not called
		        // every frame.
		        if (!_scienceProgress.gameObject.activeSelf) {
		            _scienceProgress.gameObject.SetActive(true);
		        }
		        _scienceProgress.sliderValue = progress;
		    }
	    }

	    /// <summary>
	    /// Returns -1 whenever the service, its storage or a studied science is missing. Otherwise
	    /// it returns LearningProgress cast to float.
	    /// </summary>
	    private float GetShownProgress() {
		    if (!AppFacade.IsExistService<ScienceService>()) {
				return -1;
			}
            ScienceStorageInfo storage = ScienceService.instance.Storage;
		    if (storage == null) {
				return -1;
			}
            ScienceInfo science = storage.studiedScience;
			if (science == null) {
				return -1;
			}
		    return (float)science.LearningProgress;
	    }
		
	}
}
