/*
 * Showable control type that adds nothing to TutorialShowableControl.
 */
namespace AstroLords.Tutorial
{
    public class TutorialShipShowableControl : TutorialShowableControl
    {      
    }
}
