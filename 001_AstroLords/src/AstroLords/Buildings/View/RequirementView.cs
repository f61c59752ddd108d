using UnityEngine;

namespace AstroLords.Buildings.View
{
	/// <summary>
	/// One line of a price or requirements list: a text that is white when the requirement is met
	/// and red when it is not. A line that is not needed is hidden.
	/// </summary>
	public class RequirementView : MonoBehaviour
	{
		[SerializeField]
		protected UILabel _label;

		[SerializeField]
		protected UISprite _icon;

		public void UpdateRequirement(string text, bool fulfilled, bool visible)
		{
			gameObject.SetActive(visible);
			if (_label != null)
			{
				_label.text = text;
				_label.color = fulfilled ? Color.white : Color.red;
			}
		}
	}
}
