using UnityEngine;

/// <summary>
/// A window background that is stretched to the size of its content once the content is set:
/// callers fill the content, then call StartStretching.
/// </summary>
public class StretchByContent : SizeByContent
{
	public void StartStretching()
	{
		StartResize();
	}
}
