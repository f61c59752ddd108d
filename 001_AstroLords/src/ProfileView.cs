/*
 * Unity view that hands its serialized profile objects to BaseView and releases that array in
 * Dealloc.
 */
using UnityEngine;

[System.Serializable]
public class ProfileView : BaseView
{
    public GameObject[] profileObjects;
    public TextAsset[] configTexts;

    public override void Dealloc()
	{
        profileObjects = null;
    }
    
    public override GameObject[] getViewObjects
    {
        get
        {
            return profileObjects;
        }
    }
    
}
