/*
 * Shows a one-time scene greeting on a base the player fully controls, then fades it out and
 * destroys it. Start defers the check by one frame. ShowGreetings hides the label when any
 * condition fails and otherwise sets the localized text and starts the fade.
 */
using AstroLords.Domain;
using AstroLords.Player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneGreetingsView : MonoBehaviour
{

    bool _isShown;

    [SerializeField]
    UILabel _greetingsLabel;

    private void Start()
    {
        MonoBehaviourInstance.ExecuteAtNextFrame(() => ShowGreetings());
    }

    private void ShowGreetings()
    {
        if(BaseView2.ShownBase == null)
        {
            return;
        } 
        bool shouldDisplayGreetings = BaseView2.ShownBase.FullControl && !_isShown && _greetingsLabel != null;

        foreach (LordInfo lord in PlayerModel.CurrPlayer.OwnLords)
        {
            // One lord at level 5 or higher is enough to suppress the greeting.
            if (lord.level >= 5)
            {
                shouldDisplayGreetings = false;
                break;
            }
        }

        if (!shouldDisplayGreetings)
        {
            if (_greetingsLabel != null)
            {
                _greetingsLabel.gameObject.SetActive(false);
            }
            return;
        }
        _greetingsLabel.gameObject.SetActive(true);
        _isShown = true;
        _greetingsLabel.text = AstroLordsLocalization.getValue(Scene.CurrentScene + "_SCENE_GREETINGS");
        StartCoroutine(GreetingsFadingOut(_greetingsLabel));
    }

    public IEnumerator GreetingsFadingOut(UILabel label)
    {
        yield return new WaitForSeconds(2f);
        // Alpha drops by elapsed seconds each frame. Starting from 1, it falls below 0.1 about 0.9
        // seconds after the 2 second wait.
        while (label.alpha > 0.1)
        {
            label.alpha -= Time.deltaTime;
            yield return null;
        }
        Destroy(label.gameObject);
    }
}
