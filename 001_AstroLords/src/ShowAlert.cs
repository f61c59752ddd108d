/*
 * Shows a popup alert whose message key is set in the inspector.
 */
using UnityEngine;
using DevUtils;

public class ShowAlert : MonoBehaviour
{
    [SerializeField]
    private string _alertCode;

    public void OnClick()
    {
        PopUpController.Instance.showAlertWithMessageKey(_alertCode);
    }


}
