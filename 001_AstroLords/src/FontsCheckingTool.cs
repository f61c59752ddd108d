/*
 * Runs in edit mode too, and every frame overwrites each listed label's text with the given text
 * followed by that label's font name.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FontsCheckingTool : MonoBehaviour 
{
    [SerializeField]
    string _text;
    [SerializeField]
    List<UILabel> _labels;

	void Update () 
    {
        foreach(UILabel label in _labels)
        {
            label.text = string.Format("{1} (font={0})", label.font.name, _text);
        }
    }
}
