/*
 * A persistent singleton that plays background music. Awake starts OortTheme and fades it in from
 * silence over 5 s. Each scene load switches tracks: MainTheme for "base" and "hangar", OortTheme
 * for "fight" and "oortCloud". A switch fades out over 2 s, swaps the clip, then fades back to the
 * volume saved in Awake. Other scene names leave the music unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OST : SingletonMono<OST>
{
    public enum Tracks
    {
        MainTheme,
        OortTheme
    }


    [SerializeField]
    private List<AudioClip> _tracks;

    private AudioClip _currentClip;
    private float _currVolume;

	void Awake () {
        BaseClient.DontDestroyOnLoad(gameObject, true);
        Scene.OnSceneLoad += OnSceneChange;

        // The Oort track is set only when the list is long enough. Otherwise the AudioSource plays
        // whatever clip it already holds.
        if(_tracks.Count > (int)Tracks.OortTheme)
        {
            _currentClip = _tracks[(int)Tracks.OortTheme];
            _currVolume = audio.volume;
            audio.clip = _tracks[(int)Tracks.OortTheme];
        }
        
        audio.Play();

        iTween.AudioFrom(gameObject,0, 1, 5);
	}

    private void OnSceneChange(string scene)
    {
        switch(scene)
        {
            case "base":
            case "hangar":
                StartCoroutine(ChangeTrack(Tracks.MainTheme, 2));
                break;
            case "fight":
            case "oortCloud":
                StartCoroutine(ChangeTrack(Tracks.OortTheme, 2f));
                break;
        }
    }

    private IEnumerator ChangeTrack(Tracks newTrack, float delay)
    {
        // A track index beyond the list ends the coroutine without changing anything.
        if ((int)newTrack >= _tracks.Count)
            yield break;
        
        // Requesting the clip that is already playing skips the fade entirely.
        if (_currentClip != _tracks[(int) newTrack])
        {
            iTween.AudioTo(gameObject, 0, 1, delay);

            // Waiting the full fade time first means the clip swap happens at silence rather than
            // mid-fade.
            yield return new WaitForSeconds(delay);

            audio.clip = _tracks[(int) newTrack];
           
            _currentClip = _tracks[(int) newTrack];

            audio.Play();

            iTween.AudioTo(gameObject, _currVolume, 1, delay);
        }
       

        yield return null;
    }


}
