/*
 * Shrinks a window to a fraction of the screen height on Init. The background's Y scale, each
 * footer's Y position and the clip height of every clipped child panel are multiplied by
 * _screenHeightK, since newHeight / Screen.height equals that factor.
 */
using UnityEngine;
using AstroLords.Base.Buildings;

public class PanelStretchBehaviour : BaseBehaviour {

    [SerializeField]
    private Transform _trPanelContrainer;
    [SerializeField]
    private Transform[]_trFooters;
    [SerializeField]
    private float _screenHeightK = 0.8f;

	public override void Init ()
    {
        base.Init ();

        _trPanelContrainer = (null == _trPanelContrainer) ? transform : _trPanelContrainer;
		float newHeight = Screen.height * _screenHeightK;
		float newHeightPart;

		Transform trBackground = transform.childByName ("WindowBackground");
		trBackground.setYScale (newHeight * trBackground.localScale.y / Screen.height);

		foreach (Transform item in _trFooters) 
		{
			newHeightPart = newHeight * item.localPosition.y / Screen.height;
			item.setLocalYPosition (newHeightPart);
		}
        
        var panels = _trPanelContrainer.getComponentsInChilds<UIPanel> ();
		Vector4 cR;
		
		UIDraggablePanel drPanel;

		foreach (var item in panels) 
		{
			if(UIDrawCall.Clipping.None == item.clipping)
				continue;

			cR = item.clipRange;
			// The clip centre is set to minus half the new height, keeping the clip's top edge at
			// the panel origin; factor 0.8 and height 500 give 400 with centre -200.
			newHeightPart = newHeight * cR.w / Screen.height;
			cR.y = -newHeightPart * 0.5f;
			cR.w = newHeightPart;
			item.clipRange = cR;
			
			drPanel = item.GetComponent<UIDraggablePanel> ();
			
			if(null == drPanel || null == drPanel.verticalScrollBar)
				continue;

			drPanel.verticalScrollBar.transform.recursiveChildByName("scrollBack", true).setYScale(newHeightPart);
		}
	}
}
