/*
 * Clicking any button in _tweenBtns sets isChecked to true on the UIToggle components of the
 * _toggles object itself; GetComponents does not look in its children.
 */
using UnityEngine;
using System.Collections.Generic;
using System; using Assets.Scripts.Extensions;
[ObsoleteAttribute]
public class OortBottomPanelTweening : MonoBehaviour {
	[SerializeField]
	private List<UIEventListener> _tweenBtns;
	[SerializeField]
	private GameObject _toggles;
	private void Start() {
		_tweenBtns.ForEach(tb => tb.onClick += OnTweenBtnClick);
	}

	private void OnTweenBtnClick(GameObject sender) {
		_toggles.GetComponents<UIToggle>().ForEach(t => t.isChecked = true);
	}

}
