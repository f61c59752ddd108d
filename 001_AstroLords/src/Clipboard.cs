using UnityEngine;

/// <summary>
/// The system clipboard, read and written through the engine's text editor.
/// </summary>
public static class Clipboard
{
	public static string Value
	{
		get
		{
			TextEditor editor = new TextEditor();
			editor.Paste();
			return editor.text ?? string.Empty;
		}
		set
		{
			TextEditor editor = new TextEditor();
			editor.text = value;
			editor.SelectAll();
			editor.Copy();
		}
	}
}
