/*
 * Lets the tutorial hide or show a target object by name. Each instance registers itself in
 * TutorialHideableButtonsModel under ShowableName when enabled, when renamed, and when
 * ShownByDefault changes. It unregisters when destroyed. Hide and Show only switch _objToShow on
 * or off.
 */
namespace AstroLords.Tutorial
{
	public class TutorialShowableControl : UnityEngine.MonoBehaviour
	{
		private bool _hidden;
		[UnityEngine.SerializeField]
		private bool _shownByDefault;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _objToShow;
		public string ShowableName;
		public bool ShownByDefault
		{
			get
			{
				return this._shownByDefault;
			}
			set
			{
				// Re-registers only on a real change, removing the old entry first so the model
				// holds the new default.
				if (this._shownByDefault != value)
				{
					if (TutorialHideableButtonsModel.ShowableExists(this.ShowableName))
					{
						TutorialHideableButtonsModel.RemoveShowable(this.ShowableName);
					}
					this._shownByDefault = value;
					TutorialHideableButtonsModel.AddShowable(this);
				}
			}
		}
		protected virtual void OnEnable()
		{
			TutorialHideableButtonsModel.AddShowable(this);
		}
		protected virtual void OnDestroy()
		{
			// An instance without a name is not removed from the model.
			if (!string.IsNullOrEmpty(this.ShowableName))
			{
				TutorialHideableButtonsModel.RemoveShowable(this.ShowableName);
			}
		}
		public void SetShowableName(string name)
		{
			// The entry under the old name is removed before renaming, so the model does not keep
			// a stale entry.
			if (TutorialHideableButtonsModel.ShowableExists(this.ShowableName))
			{
				TutorialHideableButtonsModel.RemoveShowable(this.ShowableName);
			}
			this.ShowableName = name;
			TutorialHideableButtonsModel.AddShowable(this);
		}
		public virtual void Hide()
		{
			this._hidden = true;
			if (this._objToShow != null)
			{
				this._objToShow.SetActive(false);
			}
		}
		public virtual void Show()
		{
			this._hidden = false;
			if (this._objToShow != null)
			{
				this._objToShow.SetActive(true);
			}
		}
	}
}
