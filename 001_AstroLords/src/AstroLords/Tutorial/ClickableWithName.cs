namespace AstroLords.Tutorial
{
	public class ClickableWithName : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Passes the name on to a TutorialButtonControl on the same object, if there is one.
		/// </summary>
		public void Init(string name)
		{
			TutorialButtonControl component = base.GetComponent<TutorialButtonControl>();
			if (component != null)
			{
				component.Name = name;
			}
		}
		public void OnClick()
		{
		}
	}
}
