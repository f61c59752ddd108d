/*
 * Each LateUpdate keeps the avatar texture enabled only while the parent widget's center is
 * visible in its panel, and writes the flag only when it changes. Start takes the panel from the
 * parent widget.
 */
using UnityEngine;

public sealed class HandleAvatarVisibility : MonoBehaviour
{
	[SerializeField] private UITexture _avatarTexture;
	[SerializeField] private UIWidget  _parentWidget;
	[SerializeField] private UIPanel   _panel;
	private void Start()
	{
		_panel = _parentWidget.panel;
	}

	private void LateUpdate()
	{
		if (_parentWidget == null || _avatarTexture == null || _panel == null)
		{
			return;
		}
		
		if (!_panel.IsVisibleByCenter(_parentWidget) && _avatarTexture.enabled)
		{
			_avatarTexture.enabled = false;
		}
		else if (_panel.IsVisibleByCenter(_parentWidget) && !_avatarTexture.enabled)
		{
			_avatarTexture.enabled = true;
		}
	}
}
