using UnityEngine;

//MonoBehavior for popup sound trigger 
public class PopupSounds : MonoBehaviour {

	//Public static var for global sounds disable
	public static bool SoundsEnabled = true;

    //Popup sound open const
    [SerializeField] private SoundModel.SoundTypes _popupOpen = SoundModel.SoundTypes.popup_open;

    //Popup sound close const
    [SerializeField] private SoundModel.SoundTypes _popupClose =SoundModel.SoundTypes.popup_close;

	private void OnEnable()
	{
		//Check whether sound can be played
		if (!SoundsEnabled || SoundController.Instance == null || transform == null) 
		{
			return;
		}

		//Play sound on open
		SoundController.Instance.PlayGameSound(transform.position,_popupOpen);
	}
	
	private void OnDisable()
	{
		//Check whether sound can be played
		if (!SoundsEnabled || !string.IsNullOrEmpty(Scene.LoadedSceneName)) 
		{
			return;
		}

		//Play sound on close
		if (SoundController.Instance != null)
		{
			SoundController.Instance.PlayGameSound(transform.position,_popupClose);
		}
	}
}
