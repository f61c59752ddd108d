/*
 * When clicked, plays the chosen SoundType through SoundController at this object's position.
 */
using UnityEngine;

public class SoundNGUIButton : MonoBehaviour {

	public SoundModel.SoundTypes SoundType = SoundModel.SoundTypes.button_click;
	
	void OnClick()
	{
		SoundController.Instance.PlayGameSound(transform.position, SoundType);
	}
}
