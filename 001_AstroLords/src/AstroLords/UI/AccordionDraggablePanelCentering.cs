/*
 * Keeps this object visible inside a scrolling NGUI panel. It scrolls the panel until the object's
 * panel-space y reaches the bottom edge of the clip area, or the top edge when _bottomAnchor is
 * false. FindPanel finds the draggable panel above this object, GetRestrictionY gives the edge,
 * and GetRestrictionSatisfied tests the object against it. A linked higher-priority instance must
 * be satisfied before this one moves anything.
 */
using UnityEngine;

namespace AstroLords.UI
{
public class AccordionDraggablePanelCentering : MonoBehaviour
{
	UIPanel _panel;
	UIDraggablePanel _draggablePanel;
	
	[SerializeField]
	TweenScale _tweener;

	bool _positionCentered;

	[SerializeField]
	bool _bottomAnchor = true;

	[SerializeField]
	AccordionDraggablePanelCentering _morePrioritisedCentering;
	
	void FindPanel()
	{
		if(_draggablePanel == null)
		{
			Transform parentTransform = transform;
			
			while(_draggablePanel == null)
			{
				_draggablePanel = parentTransform.GetComponent<UIDraggablePanel>();
				parentTransform = parentTransform.parent;
				
				if(parentTransform == null)
				{
					break;
				}
			}

			if(_draggablePanel == null)
			{
				Debug.LogError("AccordionDraggablePanelCentering should have parent with ");
			}

			_panel = _draggablePanel.gameObject.GetComponent<UIPanel>();
		}
	}

	void OnEnable()
	{
		_positionCentered = false;
	}
	
	void Update()
	{
	}

	public void ApplyRestriction()
	{
		if(_morePrioritisedCentering != null)
		{
			if(!_morePrioritisedCentering.GetRestrictionSatisfied())
			{
				return;
			}
		}

		bool restrictionSatisfied = GetRestrictionSatisfied();

		if(restrictionSatisfied)
		{
			if(!_tweener.enabled)
			{
				_positionCentered = true;
			}

			return;
		}

		// Example: clipRange y 0 and height 400 give a bottom edge of -200; an object at -250
		// moves the panel by +50.
		float restrictionY = GetRestrictionY();

		Vector3 yourPoint = _panel.transform.InverseTransformPoint(transform.position);

		_draggablePanel.MoveRelative(new Vector3(0, restrictionY - yourPoint.y, 0));
	}

	bool GetRestrictionSatisfied()
	{
		FindPanel();

		Vector3 yourPoint = _panel.transform.InverseTransformPoint(transform.position);

		if(_bottomAnchor)
		{
			float restrictionY = GetRestrictionY();

			if(restrictionY <= yourPoint.y)
			{
				return true;
			}
		}
		else
		{
			float restrictionY = GetRestrictionY();
			
			if(restrictionY >= yourPoint.y)
			{
				return true;
			}
		}

		return false;
	}

	float GetRestrictionY()
	{
		FindPanel();

		// clipRange holds the centre in x,y and the size in z,w, so the edge is the centre y minus
		// or plus half the height.
		if(_bottomAnchor)
		{
			float restrictionY = 
				_panel.clipRange.y - 
					_panel.clipRange.w * 0.5f;
			return restrictionY;
		}
		{
			float restrictionY = 
				_panel.clipRange.y + 
					_panel.clipRange.w * 0.5f;
			return restrictionY;
		}
	}
}
}
