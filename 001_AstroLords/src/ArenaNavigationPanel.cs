/*
 * Wires two optional buttons to scene loads: the base button loads the "base" scene and the Oort
 * cloud button loads "hangar".
 */
using UnityEngine;

public class ArenaNavigationPanel : MonoBehaviour 
{
    [SerializeField]
    private UIEventListener _baseNavigationButton;
    [SerializeField]
    private UIEventListener _oortCloudNavigationButton;
    
	private void Start () 
    {
        // Either button may be left unassigned; a null field just skips its subscription.
        if (_baseNavigationButton != null)
        {
            _baseNavigationButton.onClick += NavigateToBaseButton_Click;
        }
        if (_oortCloudNavigationButton != null)
        {
            _oortCloudNavigationButton.onClick += NavigateToHangarButton_Click;
        }
	}

    public void NavigateToBaseButton_Click(GameObject sender)
    {
        Scene.LoadScene("base", false, false, null);
    }

    public void NavigateToHangarButton_Click(GameObject sender)
    {
        Scene.LoadScene("hangar", false, false, null);
    }
}
