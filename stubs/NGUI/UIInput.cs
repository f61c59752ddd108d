// Stands in for the UI kit's input field: a plain stand-in that keeps the typed text and shows it (or
// the default text) on its label, takes characters from the "OnInput" message while it is selected,
// checks each one with its validator, and on Enter calls onSubmit and sends the submit message.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char Validator(string currentText, char nextChar);
	public delegate void OnSubmit(string inputString);

	public UILabel label;

	/// <summary>
	/// How many characters it takes at most; 0 sets no limit.
	/// </summary>
	public int maxChars = 0;

	/// <summary>
	/// Shown after the text on the label while the field is selected.
	/// </summary>
	public string caratChar = "|";

	/// <summary>
	/// Checks a typed character: returns it (or another one) to take, or 0 to refuse it.
	/// </summary>
	public Validator validator;

	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	string mText = "";
	string mDefaultText = "";
	bool mDoInit = true;

	/// <summary>
	/// The typed text (without the caret or the default text).
	/// </summary>
	public string text
	{
		get
		{
			if (mDoInit) Init();
			return mText;
		}
		set
		{
			if (mDoInit) Init();
			mText = value ?? "";
			UpdateLabel();
		}
	}

	/// <summary>
	/// Shown on the label while the field is empty and not selected; at first the label's own text.
	/// </summary>
	public string defaultText
	{
		get
		{
			if (mDoInit) Init();
			return mDefaultText;
		}
		set
		{
			if (mDoInit) Init();
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	/// <summary>
	/// Whether the field takes typed input: it holds the UI camera's selection.
	/// </summary>
	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
		}
	}

	void Init()
	{
		mDoInit = false;
		if (label != null) mDefaultText = label.text;
	}

	void UpdateLabel()
	{
		if (label == null) return;
		bool sel = selected;
		string shown = (string.IsNullOrEmpty(mText) && !sel) ? mDefaultText : mText;
		label.text = sel ? shown + caratChar : shown;
	}

	protected virtual void Update()
	{
		if (mDoInit) Init();
	}

	void OnSelect(bool isSelected)
	{
		if (mDoInit) Init();
		UpdateLabel();
	}

	/// <summary>
	/// Typed characters: a backspace takes off the last one, Enter submits, others are checked and
	/// added while there is room.
	/// </summary>
	void OnInput(string input)
	{
		if (mDoInit) Init();
		if (!enabled || !selected || string.IsNullOrEmpty(input)) return;
		string before = mText;

		foreach (char typed in input)
		{
			if (typed == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (typed == '\r' || typed == '\n')
			{
				UpdateLabel();
				if (mText != before) SendInputChanged();
				before = mText;
				Submit();
			}
			else if (typed >= ' ')
			{
				char c = validator != null ? validator(mText, typed) : typed;
				if (c == 0) continue;
				if (maxChars > 0 && mText.Length >= maxChars) continue;
				mText += c;
			}
		}

		if (mText != before)
		{
			UpdateLabel();
			SendInputChanged();
		}
	}

	void Submit()
	{
		if (onSubmit != null) onSubmit(mText);
		if (!string.IsNullOrEmpty(functionName))
		{
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Tells the object's scripts that the text changed (the "OnInputChanged" message).
	/// </summary>
	protected void SendInputChanged()
	{
		gameObject.SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
	}
}
