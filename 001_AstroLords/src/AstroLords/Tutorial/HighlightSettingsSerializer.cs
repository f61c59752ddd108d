/*
 * Converts HighlightSettings to and from a CommandData map of named keys. Deserialize reads each
 * key when it is present and falls back to a default when it is not. Serialize leaves out values
 * equal to those defaults, so a write followed by a read gives back the same settings while the
 * stored data stays short. The nested "Highlight" map is written only when the control parameters
 * are overridden, and on read its presence alone is what marks them as overridden.
 */
using Astrolords.Datatypes;
using AstroLords.TutorialEditor;
using UnityEngine;


namespace AstroLords.Tutorial
{
    public static class HighlightSettingsSerializer
    {
        public static HighlightSettings Deserialize(CommandData data)
        {
            // Enum.Parse throws ArgumentException if the stored text names no ArrowDirection
            // member; a missing key gives Top.
            Tutorial2DArrow.ArrowDirection arrowDirection;
            if (data.ContainsKey("ArrowDirection"))
            {
                string strArrowDir = data.GetString("ArrowDirection");
                arrowDirection = (Tutorial2DArrow.ArrowDirection)System.Enum.Parse(typeof(Tutorial2DArrow.ArrowDirection), strArrowDir);
            }
            else
            {
                arrowDirection = Tutorial2DArrow.ArrowDirection.Top;
            }
            int arrowShift = 0;
            if (data.ContainsKey("ArrowShift"))
            {
                arrowShift = data.GetInt("ArrowShift");
            }
            int arrowTweenSize;
            if (data.ContainsKey("ArrowTweenSize"))
            {
                arrowTweenSize = data.GetInt("ArrowTweenSize");
            }
            else
            {
                // 50 is the value Serialize skips, so a size that was never stored comes back as
                // 50.
                arrowTweenSize = 50;
            }
            bool tutorialControlParamsOveriden;
            bool highlightIsRound = false;
            Vector2 highlightSize = Vector2.zero;
            Vector2 highlightShift = Vector2.zero;
            if (data.ContainsKey("Highlight"))
            {
                // The key's presence alone sets the override flag. Inside it, Size and Shift stay
                // at zero when absent, and IsRound defaults to false.
                tutorialControlParamsOveriden = true;
                var highlightControlSettings = data.GetCommandData("Highlight");
                if (highlightControlSettings.ContainsKey("Size"))
                {
                    highlightSize = highlightControlSettings.GetVector2("Size");                                    
                }
                if (highlightControlSettings.ContainsKey("Shift"))
                {
                    highlightShift = highlightControlSettings.GetVector2("Shift");
                }
                highlightIsRound = highlightControlSettings.GetBool("IsRound", false);
            }
            else
            {
                tutorialControlParamsOveriden = false;
            }
            // The text shift is stored only when the text is non-empty, so with empty text the
            // shift reads back as zero.
            var highlightText = data.GetString("HighlightText", string.Empty);
            var highlightTextShift = data.GetVector2("HighlightTextShift", Vector2.zero);
            var highlightAnimation = data.GetBool("HighlightAnimation", false);
            return new HighlightSettings(arrowDirection, arrowShift, arrowTweenSize, tutorialControlParamsOveriden, highlightIsRound, highlightSize, highlightShift, highlightText, highlightTextShift, highlightAnimation);
        }

        public static CommandData Serialize(HighlightSettings settings, CommandData data)
        {
            // Direction is always written, even when it is the Top default.
            data.SetString("ArrowDirection", settings.ArrowDirection.ToString());
            if (settings.ArrowShift != 0)
            {
                data.SetInt("ArrowShift", settings.ArrowShift);
            }
            if (settings.ArrowTweenSize != 50)
            {
                data.SetInt("ArrowTweenSize", settings.ArrowTweenSize);
            }
            // All three highlight values are written together whenever the flag is set, including
            // zero sizes, so Deserialize sees the block and restores the flag.
            if (settings.TutorialControlParamsOverriden)
            {
                var highlightSettings = new CommandData();
                data.SetCommandData("Highlight", highlightSettings);
                highlightSettings.SetVector2("Size", settings.HighlightSize);
                highlightSettings.SetVector2("Shift", settings.HighlightShift);
                highlightSettings.SetBool("IsRound", settings.HighlightIsRound);
            }
            if (!string.IsNullOrEmpty(settings.HighlightText))
            {
                data.SetString("HighlightText", settings.HighlightText);
                data.SetVector2("HighlightTextShift", settings.HighlightTextShift);
            }

            // Only true is stored; false is the default that Deserialize supplies for a missing
            // key.
            if(settings.HighlightAnimationEnabled)
            {
                data.SetBool("HighlightAnimation", settings.HighlightAnimationEnabled);
            }

            return data;
        }
    }
}
