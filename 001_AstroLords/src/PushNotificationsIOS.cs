/*
 * Empty component with no members beyond those MonoBehaviour provides.
 */
using UnityEngine;

public class PushNotificationsIOS : MonoBehaviour
{	
	
}
