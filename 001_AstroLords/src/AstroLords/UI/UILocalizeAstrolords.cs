using Assets.Scripts.Utilities;
using UnityEngine;

namespace AstroLords.UI
{
    /// <summary>
    /// Component removed from Unity3d's UILocalize:
    /// - formatting for changing language;
    /// added:
    /// - insertFormattedText;
    /// 
    /// </summary>
    [RequireComponent(typeof (UIWidget))]
    public class UILocalizeAstrolords : MonoBehaviour
    {
        public string key;
        string mLanguage;
        bool mStarted = false;

        void OnLocalize(Localization loc)
        {
            // Only re-localizes when the language actually changed since the last pass.
            if (mLanguage != loc.currentLanguage) Localize();
        }

        void OnEnable()
        {
            // Skipped before Start so the first localization happens once, in Start.
            if (mStarted && Localization.instance != null) Localize();
        }

        void Start()
        {
            mStarted = true;
            if (Localization.instance != null) Localize();
        }

        // [FIX in Unity3D!] Print the strings without any formatting since we already did that
        public void Localize()
        {
            Localization loc = Localization.instance;
            UIWidget widget = GetComponent<UIWidget>();

            UILabel lbl = widget as UILabel;
            UISprite sp = widget as UISprite;

            // If we haven't loaded a localized value yet, cache whatever values the labels provide in the inspector
            if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null)
                key = lbl.text;

            // We always need a valid key
            string val = string.IsNullOrEmpty(key) ? loc.Get(widget.name) : loc.Get(AstroLordsLocalization.insertFormattedText(key));

            if (lbl != null)
            {
                // Update UINput's default label where applicable
                UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
                if (input != null && input.label == lbl) input.defaultText = val;
                else lbl.text = val;
            }
            else if (sp != null)
            {
                sp.spriteName = val;
                sp.MakePixelPerfect();
            }
            mLanguage = loc.currentLanguage;
        }
    }
}
