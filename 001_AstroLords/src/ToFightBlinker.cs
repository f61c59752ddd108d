/*
 * Turns the blinking object on once at Start when the scene is "fight", no general has reached
 * level 4 and no tutorial is playing; it is not re-evaluated afterwards.
 */
using AstroLords.Player;
using AstroLords.Tutorial;
using UnityEngine;

public class ToFightBlinker : MonoBehaviour
{
  [SerializeField]
  private GameObject _blinkingObj;

  private void Start()
  {
    bool isCurrentSceneFight = Scene.CurrentScene == "fight";

    bool hasNoLevel4Generals = true;
    for (int generalInd = 0; generalInd < PlayerModel.CurrPlayer.GeneralsCount; generalInd++)
    {
      if (PlayerModel.CurrPlayer.GetGeneralByInd(generalInd).level >= 4)
      {
        hasNoLevel4Generals = false;
        break;
      }
    }

    bool isNotInTutorial = !TutorialController.IsPlaying;

    bool shouldBeBlinking = isCurrentSceneFight && hasNoLevel4Generals && isNotInTutorial;

    _blinkingObj.SetActive(shouldBeBlinking);
  }
}
