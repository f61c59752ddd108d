/*
 * Game-over buttons that hide the popup, then either start spectating or leave the battle.
 */
using UnityEngine;

public class GameOverPopUp : MonoBehaviour {
	public void SpectateButtonClick() {
		gameObject.SetActive(false);
		BattleGUIView.Instance.OnSpectatePressed();
	}

	public void OnLeaveClick() {
		gameObject.SetActive(false);
		BattleClient.ExitBattle();
	}
}
