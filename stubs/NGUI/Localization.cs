// Stands in for the UI kit's localization: a plain stand-in that keeps the one instance, the current
// language and the dictionary of the language's texts, and looks keys up in it. It loads no language
// files; the game's subclass fills the dictionary.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	/// <summary>
	/// The current language's texts by key.
	/// </summary>
	protected static Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	protected string mLanguage;

	/// <summary>
	/// The localization in the scene, if there is one.
	/// </summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null) mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
			return mInstance;
		}
	}

	/// <summary>
	/// Makes a localization object when the scene has none.
	/// </summary>
	public static void InitLocalizationInstance()
	{
		if (instance == null) new GameObject("Localization").AddComponent<Localization>();
	}

	/// <summary>
	/// Choosing a language tells every widget under the UI roots to show its texts again (the
	/// "OnLocalize" message).
	/// </summary>
	public virtual string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			mLanguage = value;
			UIRoot.Broadcast("OnLocalize", this);
		}
	}

	/// <summary>
	/// The text of that key, or the key itself when there is none.
	/// </summary>
	public virtual string Get(string key)
	{
		string val;
		if (key != null && mDictionary != null && mDictionary.TryGetValue(key, out val)) return val;
		return key;
	}

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (mInstance != this)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}
}
