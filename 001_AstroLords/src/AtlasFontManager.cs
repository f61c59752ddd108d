/*
 * An editor helper (ExecuteInEditMode) driven by inspector checkboxes. _setAtlas assigns _newAtlas
 * to every UISprite under this object, _setFont assigns _newFont to every UILabel, and _searchFont
 * fills _fontSearchResults with the objects whose label uses _seekingFont. Each flag clears itself
 * after one Update, so it works as a one-shot button.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AtlasFontManager : MonoBehaviour
{
    [SerializeField]
    UIAtlas _newAtlas;

    [SerializeField]
    UIFont _newFont;

    [SerializeField]
    bool _setAtlas;

    [SerializeField]
    bool _setFont;

    [SerializeField]
    UIFont _seekingFont;

    [SerializeField]
    bool _searchFont;

    [SerializeField]
    List<GameObject> _fontSearchResults;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if(_setAtlas)
	    {
            if(_newAtlas != null)
            {
                UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
                foreach(var sprite in sprites)
                {
                    sprite.atlas = _newAtlas;
                }
            }
            // The flag is cleared even when no atlas is assigned, so ticking it with an empty
            // field changes nothing and still resets.
            _setAtlas = false;
	    }
        
        if(_setFont)
        {
            if(_newFont != null)
            {
                UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
                foreach(var label in labels)
                {
                    label.font = _newFont;
                }
            }
            _setFont = false;
        }
        
        if(_searchFont)
        {
            // Earlier results are cleared first, so the list reflects only the latest search.
            _fontSearchResults.Clear();
            UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
            foreach(var label in labels)
            {
                // The font is compared by equality, so a null _seekingFont lists labels that have
                // no font.
                if(label.font == _seekingFont)
                {
                    _fontSearchResults.Add(label.gameObject);
                }
            }
            _searchFont = false;
        }
	}
}
