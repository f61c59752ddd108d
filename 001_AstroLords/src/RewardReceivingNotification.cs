/*
 * Declares a reward notification type that inherits FloatingFadingNotification unchanged.
 */
using AstroLords.Cards;
using AstroLords.Domain;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class RewardReceivingNotification : FloatingFadingNotification
{
}
