/*
 * Each frame, shows the mute icon when both the music and the sound volume are zero or below. A
 * click toggles according to the icon: unmuting sets both volumes to 0.3, muting sets them to 0,
 * and GraphicsSettingBehaviour.Mute is set to match.
 */
using UnityEngine;

public class MuteButton : MonoBehaviour {
    GameObject _muteIcon;

	void Start () {
        _muteIcon = GameObjectUtils.recursiveChildByName(gameObject, "MuteIcon", true);
	}
	
	void Update () {
        if (_muteIcon != null)
            _muteIcon.SetActive(SoundModel.Instance.MusicVolume <= 0 && SoundModel.Instance.SoundVolume <= 0);
	}

    void OnClick()
    {
        if (_muteIcon.activeSelf == true)
        {
            GraphicsSettingBehaviour.Mute = false;
            SoundModel.Instance.MusicVolume = 0.3f;
            SoundModel.Instance.SoundVolume = 0.3f;
        }
        else
        {
            GraphicsSettingBehaviour.Mute = true;
            SoundModel.Instance.MusicVolume = 0;
            SoundModel.Instance.SoundVolume = 0;
        }
    }
}
