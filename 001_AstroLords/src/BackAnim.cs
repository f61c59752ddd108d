/*
 * Fades a widget in from fully transparent to the alpha it had at Awake each time the object is
 * enabled, and restores that alpha on disable; when none is assigned it uses a UIWidget on the
 * same object.
 */
using UnityEngine;
using System.Collections;

public class BackAnim : MonoBehaviour {

	[SerializeField] private UIWidget _widget;
	[SerializeField] private float _speed = 1;
	
	private float _desireAlpha;

	void Awake(){
		if (_widget == null){
			_widget = GetComponent<UIWidget>();
		}
		if (_widget != null){
			_desireAlpha = _widget.alpha;
		}
	}

	void Update(){
	}

	void OnEnable () {
		if (_widget == null) return;
		StopAllCoroutines();
		StartCoroutine(AlphaCoroutine());
	}

	void OnDisable(){
		_widget.alpha = _desireAlpha;
	}

	private IEnumerator AlphaCoroutine(){
		_widget.alpha = 0;
		// Alpha rises by _speed per second and is clamped so it never exceeds the captured value,
		// e.g. speed 1 reaches 0.8 after 0.8 seconds.
		while(_widget.alpha <= _desireAlpha){
			_widget.alpha += Time.deltaTime * _speed;
			_widget.alpha = Mathf.Clamp(_widget.alpha,0,_desireAlpha);
			yield return null;
		}
	}
}
