/*
 * Holds how a tutorial step points at a control: arrow direction, shift and bob size, an optional
 * override of the highlight's shape, size and offset, a localization key for a caption with its
 * offset, and whether the highlight animates. OnEditingGUI draws immediate-mode GUILayout controls
 * that edit these fields in place, so it has to be called during an OnGUI pass.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class HighlightSettings
    {
        public Tutorial2DArrow.ArrowDirection ArrowDirection;
        public int ArrowShift;
        public int ArrowTweenSize;

        public bool TutorialControlParamsOverriden;
        public Vector2 HighlightSize = Vector2.one*100;
        public Vector2 HighlightShift = Vector2.zero;
		public bool HighlightIsRound = false;
		public string HighlightText = string.Empty;
        public Vector2 HighlightTextShift;

        public bool HighlightAnimationEnabled;


        /// <summary>
        /// Only the parameterless path seeds ArrowTweenSize with the arrow's default of 50; the
        /// full constructor sets it from its argument instead.
        /// </summary>
        public HighlightSettings()
        {
            ArrowTweenSize = Tutorial2DArrow.DefaultTweenSize;
        }

        public HighlightSettings(Tutorial2DArrow.ArrowDirection arrowDirection) : this()
        {
            ArrowDirection = arrowDirection;
        }

        public HighlightSettings(Tutorial2DArrow.ArrowDirection arrowDirection, int arrowShift, int arrowTweenSize, bool tutorialControlParamsOverriden,
            bool highlightIsRound, Vector2 highlightSize, Vector2 highlightShift, string highlightText, Vector2 highlightTextShift, bool highlightAnimationEnabled)
        {
            ArrowDirection = arrowDirection;
            ArrowShift = arrowShift;
            ArrowTweenSize = arrowTweenSize;

            TutorialControlParamsOverriden = tutorialControlParamsOverriden;
            HighlightIsRound = highlightIsRound;
            HighlightSize = highlightSize;
            HighlightShift = highlightShift;
            HighlightText = highlightText;
            HighlightTextShift = highlightTextShift;

            HighlightAnimationEnabled = highlightAnimationEnabled;
        }

        /// <summary>
        /// One static scratch string is reused for both numeric text fields, since each is rebuilt
        /// from the current int on every GUI pass.
        /// </summary>
        private static string _shiftString;

        public void OnEditingGUI()
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label("Arrow shows from ");

                int directionInt = (int)ArrowDirection;
                // The button labels are in the same order as the ArrowDirection values, so the
                // selected index casts straight back to the enum, e.g. index 4 is None.
                directionInt = GUILayout.Toolbar(directionInt, new []{"Top", "Bottom", "Left", "Right", "None" });

                ArrowDirection = (Tutorial2DArrow.ArrowDirection)directionInt;

                GUILayout.Label("Arrow shift ");

                _shiftString = ArrowShift.ToString();
                _shiftString = GUILayout.TextField(_shiftString);
                // int.TryParse writes 0 when parsing fails, so clearing the field or typing
                // non-digits sets ArrowShift to 0; the tween size field below behaves the same
                // way.
                int.TryParse(_shiftString, out ArrowShift);

                GUILayout.Label("Arrow tween size ");

                _shiftString = ArrowTweenSize.ToString();
                _shiftString = GUILayout.TextField(_shiftString);
                int.TryParse(_shiftString, out ArrowTweenSize);
            }
            GUILayout.EndHorizontal();
                            
			GUILayout.BeginHorizontal();
            if (!TutorialControlParamsOverriden)
            {
                if (GUILayout.Button("Add highlight settings"))
                {
                    TutorialControlParamsOverriden = true;
                }
            }
            else
            {
                if (GUILayout.Button("Remove highlight settings"))
                {
                    TutorialControlParamsOverriden = false;
                }
            
                // Checked again because the Remove button may have just cleared the flag; on that
                // pass the shape, size and shift controls are skipped at once.
                if (TutorialControlParamsOverriden)
                {
					HighlightIsRound = GUILayout.Toggle(HighlightIsRound, "Is round");
                    GUILayout.Label("Size");
                    DebugPanel.Vector2InputField(ref HighlightSize);
                    GUILayout.Label("Shift");
                    DebugPanel.Vector2InputField(ref HighlightShift);
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();

			// Caption text, its shift and the animation toggle are drawn whether or not the
			// highlight settings are overridden.
			GUILayout.Label("Highlight text ");
			HighlightText = GUILayout.TextField(HighlightText);
			GUILayout.Label("Highlight text shift ");
			DebugPanel.Vector2InputField(ref HighlightTextShift);

            HighlightAnimationEnabled = GUILayout.Toggle(HighlightAnimationEnabled, "Highlight animation enabled");
			GUILayout.EndHorizontal();
        }
    }
}
