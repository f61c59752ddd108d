/*
 * Opens the energy popup, the shell popup, or both in that order, depending on which flags are
 * set.
 */
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

public class InfoPopupButton : PopupButton
{
    [SerializeField] bool _energy;
    [SerializeField] bool _shells;
    [SerializeField] bool _showCountOnBase = true;

    public override void OnClick()
    {
        if (_energy)
            InfoPopups.ShowEnergy(_showCountOnBase);
        if (_shells)
            InfoPopups.ShowShell(_showCountOnBase);
    }
}
