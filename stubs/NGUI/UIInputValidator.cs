// Stands in for the UI kit's input validator: a plain stand-in that makes the input field on its object
// take only the characters of an integer or a decimal number, as its logic says.
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class UIInputValidator : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
		Float,
	}

	public Validation logic = Validation.None;

	void Start()
	{
		GetComponent<UIInput>().validator = Validate;
	}

	/// <summary>
	/// Digits are taken; a minus only at the start; for a decimal number one point as well.
	/// </summary>
	char Validate(string text, char ch)
	{
		if (logic == Validation.None) return ch;
		if (ch >= '0' && ch <= '9') return ch;
		if (ch == '-' && text.Length == 0) return ch;
		if (logic == Validation.Float && ch == '.' && !text.Contains(".")) return ch;
		return (char)0;
	}
}
