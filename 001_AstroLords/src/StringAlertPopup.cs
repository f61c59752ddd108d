using UnityEngine;

using AstroLords;
using AstroLords.Client;
using AstroLords.Observers;
using AstroLords.Base;
using Random = System.Random;

/// <summary>
/// Окно с текстом, описывающим ошибку
/// </summary>
public class StringAlertPopup : MonoBehaviour
{
    /// <summary>
    /// Label for the alert text. Derived popups fill it in; this class never sets it.
    /// </summary>
    [SerializeField]
    protected UILabel _alertLabel;
	
}
