/*
 * Filters a UIInput's text as the player types and again on submit: either by a regex, or by
 * keeping only digits, or by keeping only non-digits, then trimming to maxLength. Clamping to
 * minNumValue and maxNumValue runs on Start and on submit, but not while the player types. Start
 * takes the UIInput from the same object when none is assigned.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;

/*************Attach this script to the UIInput game object. The input can be govern by a Regex pattern or limited to alpha or numeric-only characters***************/

public class InputValidator : MonoBehaviour {
	
	public enum ValidationType  { Numeric, Alphabetic, ByRegexPattern} ;
	
	public UIInput input;
	public int maxLength ;
	
	public int minNumValue;
	public int maxNumValue;
	
	public ValidationType validationType ;
	
	public string validationPattern = string.Empty; //define validation pattern if you want to use Regex expression

	void Start()
	{
		if(input == null)
		{
			input = this.GetComponent<UIInput>();
			if(input == null)
			{
				Debug.LogError("InputValidator: UIInput Component missing on GameObject ["+gameObject.name+"]");
				return;
			}
		}
		input.text = CheckRange(input.text);
	}
	
	
	public void OnInputChanged() {
        string newText = input.text;

        if (this.validationType == ValidationType.ByRegexPattern)
        {
            // Regex mode removes only the final character of a text that does not match. A text
            // that still fails after that is not checked again until the next change.
            if (!Regex.IsMatch(newText, this.validationPattern) && newText.Length > 0)
                input.text = newText.Remove(newText.Length - 1);
        }
        else
        {
            this.input.text = Validate(newText);
        }
    }
	
	public void OnSubmit(string text) 
	{
		if(this.validationType == ValidationType.ByRegexPattern)
		{
			if(!Regex.IsMatch(text, this.validationPattern) && text.Length > 0)
				input.text = text.Remove(text.Length - 1);
		}
		else
		{
			string validatedText = Validate(text);
			validatedText = CheckRange(validatedText);
			input.text = validatedText;
		}
	}
	
	
	string Validate(string text)
	{
		string result = string.Empty;
		
		foreach(char character in text)
		{
			// The input's caret character is skipped, so it never counts as content.
			if(character.Equals(input.caratChar))
			{
				continue;
			}
			// Alphabetic means any non-digit, so spaces and punctuation also pass.
			if( (Char.IsDigit(character) && this.validationType == ValidationType.Numeric) || (!Char.IsDigit(character) && this.validationType == ValidationType.Alphabetic))
			{
				result += character.ToString();
			}
		}
	
			
		result =  CheckLength(result);
		return result;
	}

	string CheckLength(string text)
	{
		// A maxLength of 0 means no limit.
		if(text.Length <= this.maxLength || this.maxLength == 0 )
		{
			return text; // no further check required , return  same text
		}
		
		return text.Length > this.maxLength ? text.Substring(0, this.maxLength) : text;
	}
	
	string CheckRange(string text)
	{
		int result;
		// When both bounds are 0, clamping is off; non-empty text that does not parse as a number
		// is returned unchanged.
		if( (this.minNumValue == 0 && this.maxNumValue == 0) || (!int.TryParse(text, out result) && text != string.Empty) ) 
		{
			return text;
		}
		
		// Empty text becomes the minimum: with a minimum of 5, empty input turns into 5.
		if(text == string.Empty && this.minNumValue != 0)
		{
			text = this.minNumValue.ToString();
			return text;
		}
		
		if(String.IsNullOrEmpty(text))
		{
			return minNumValue.ToString();
		}
		result = int.Parse(text);
		string newText =  text;
		
		// With a minimum of 1 and a maximum of 10, 15 becomes 10, 0 becomes 1 and 7 stays as it
		// is.
		if(result > maxNumValue)
		{
			newText = maxNumValue.ToString();
		}
		
		if(result < minNumValue)
		{
			newText = minNumValue.ToString();
		}
		
		return newText;
	}
}
