/*
 * RunCmd ignores its command and returns a fixed unavailability message.
 */
using UnityEngine;

public class CommandPromptInteraction : MonoBehaviour
{
	public static string RunCmd(string command)
	{
		return "cmd is not available on this platform";
	}
}
