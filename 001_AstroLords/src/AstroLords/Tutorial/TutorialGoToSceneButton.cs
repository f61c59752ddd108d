/*
 * Button control that carries the name of a target scene.
 */
namespace AstroLords.Tutorial
{
    public class TutorialGoToSceneButton : TutorialButtonControl
    {
        public string TargetSceneName;
    }
}
