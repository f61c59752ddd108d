/*
 * Shows a popup with one message that closes after the given timeout in seconds, or earlier on
 * click.
 */
using System.Collections;
using UnityEngine;

public class AutoClosedAlert : PopupNoParameters
{
    [SerializeField]
    UILabel _message;

    public static void Show(string message, float timeout)
    {
        var alert = PopUpController.Instance.showPopUp("General/AutoClosedAlert").GetComponent<AutoClosedAlert>();
        alert._message.text = message;
        alert.transform.localScale = Vector3.one;
        alert.StartCoroutine(alert.WaitingAndClose(timeout));
    }

    IEnumerator WaitingAndClose(float timeout)
    {
        yield return new WaitForSeconds(timeout);
        Close();
    }

    public void OnClick()
    {
        // Stopping the timer first keeps the pending close from running after the popup has
        // already been closed.
        StopAllCoroutines();
        Close();
    }

    private void Close()
    {
        PopUpController.Instance.closePopup();
    }
}
