/*
 * Copies a name onto the TutorialButtonControl on the same object, if there is one; clicks do
 * nothing.
 */
namespace AstroLords.Tutorial
{
	public class ClickableWithName : UnityEngine.MonoBehaviour
	{
		public void Init(string name)
		{
			TutorialButtonControl buttonControl = base.GetComponent<TutorialButtonControl>();
			if (buttonControl != null)
			{
				buttonControl.Name = name;
			}
		}
		public void OnClick()
		{
		}
	}
}
