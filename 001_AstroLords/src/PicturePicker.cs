using System;
using System.Windows.Forms;
using UnityEngine;

public static class PicturePicker
{
	static Action<bool, string> _onResponse;

	public static void DoPick(Action<bool, string> onResponse)
	{
		var dialog = new OpenFileDialog();
		dialog.InitialDirectory = UnityEngine.Application.dataPath;
		dialog.Filter = "Picture files (*.png, *.jpg)|*.png;*.jpg";
		dialog.FilterIndex = 2;
		dialog.RestoreDirectory = false;

		if (dialog.ShowDialog() == DialogResult.OK)
		{
			if (onResponse != null) {
				onResponse(true, "file:///" + dialog.FileName);
			}
		}
		else {
			if (onResponse != null) {
				onResponse(false, string.Empty);
			}
		}
	}

	static void OnImageChoosed(string path)
	{
		UnityEngine.Debug.Log("OnImageChoosed, path=" + path);
		if (_onResponse != null) {
			_onResponse(PathValid(path), "file:///" + path);
		}
		_onResponse = null;
	}

	static bool PathValid(string path)
	{
		// Only length is checked: a valid path has at least four characters.
		return path.Length >= 4;
	}
}
