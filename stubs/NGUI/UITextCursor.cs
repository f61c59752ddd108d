// Stands in for the text cursor of the label add-on (the pointer that turns into a text cursor over an
// extended label): a plain stand-in; no pointer is drawn, so showing and hiding it change nothing.
public static class UITextCursor
{
	public static void Show()
	{
	}

	public static void Hide()
	{
	}
}
