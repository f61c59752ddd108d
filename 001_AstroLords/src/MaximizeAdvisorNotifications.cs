/*
 * Button that asks the current advisor notification view to maximize its item. Awake records the
 * instance and hides its object at once.
 */
using UnityEngine;

public class MaximizeAdvisorNotifications : MonoBehaviour
{
	public static MaximizeAdvisorNotifications Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		Instance = null;
	}


	public void OnClick()
	{
		if (AdvisorNotificationView.Instance == null)
		{
			return;
		}
		AdvisorNotificationView.Instance.OnMaximizePressed();
	}
}
