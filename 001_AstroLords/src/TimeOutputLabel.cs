/*
 * Writes a duration to the UILabel on the same object, cast to long and formatted with
 * ToDayHourMinutesSecondsString(3), finding the label lazily if set before Awake.
 */
using UnityEngine;

public class TimeOutputLabel : MonoBehaviour
{
	private UILabel label;

	private double _duration;

	public double Duration
	{
		get
		{
			return _duration;
		}
		set
		{
			_duration = value;
			if (label == null)
			{
				Init();
			}
			if (!(label == null))
			{
				label.text = ((long)_duration).ToDayHourMinutesSecondsString(3);
			}
		}
	}

	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		label = GetComponent<UILabel>();
	}
}
