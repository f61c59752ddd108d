/*
 * Shows a current and a next level number on two sets of labels, and hides a set when its level is
 * below one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.Buildings.View
{
	public class LevelChangePanel : MonoBehaviour
	{
		[SerializeField] private List<UILabel> _currentLevelLabels = new List<UILabel>();
		[SerializeField] private List<UILabel> _futureLevelLabels = new List<UILabel>();

		public void UpdateLevels(int currLevel, int nextLevel) {
			foreach( var label in _currentLevelLabels ) {
				// A level of 0 or less hides the label instead of showing the number, so passing
				// nextLevel 0 hides every future-level label.
				if( currLevel < 1 ) {
					label.gameObject.SetActive( false );
				}
				else {
					label.gameObject.SetActive( true );
					label.text = currLevel.ToString();
				}
			}
			
			foreach ( var label in _futureLevelLabels ) {
				if( nextLevel < 1 ) {
					label.gameObject.SetActive( false );
				}
				else {
					label.gameObject.SetActive( true );
					label.text = nextLevel.ToString();
				}
			}
		}
	}
}
