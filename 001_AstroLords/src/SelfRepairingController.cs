/*
 * Recognises "MISSION_NOT_FOUND" failures on the server-ready and three mission-creation commands,
 * and repairs them by asking the server to erase interactions. It then shows how many missions
 * were removed and, 5 s later, requests a full update.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;


public class SelfRepairingController 
{
	 /// <summary>
	 /// True only for that exact error string on one of the four listed commands.
	 /// </summary>
	 public static bool SelfRepairingShouldBeShown(ServerCommand cmd, string errorString)
     {
         if (errorString != "MISSION_NOT_FOUND")
         {
             return false;
         }

         return cmd == ServerCommand.ServerReady ||
             cmd == ServerCommand.MissionCreateAssistance ||
             cmd == ServerCommand.MissionCreateLordsRelocation ||
             cmd == ServerCommand.MissionCreateRobbery;
     }

    public static void Perform(NetworkCommands.SendToServerResponseDelegate OnResponse)
    {
        CommandData request = new CommandData(ServerCommand.MissionEraseInteraction);
        // The caller's OnResponse is passed to SendToServer along with the internal handler below.
        NetworkCommandsProcessor.SendToServer(request, OnEraseInteractionResponse, OnResponse);
    }

    private static void OnEraseInteractionResponse(CommandData responseData, CommandData requestData)
    {
        int erasedMissions = responseData.GetInt("missions");
        string message = string.Empty;
        // Zero erased missions shows a no-bad-missions message; otherwise the localized text is
        // formatted with the count.
        if (erasedMissions == 0)
        {
            message = AstroLordsLocalization.getValue("NO_BAD_MISSIONS");
        }
        else
        {
            message = string.Format(AstroLordsLocalization.getValue("REPAIRED_MISSIONS_WITH_COUNT"), erasedMissions);
        }

        PopUpController.Instance.showAlertWithMessageKey(message);

        // This class is not a MonoBehaviour, so the delayed full sync runs as a coroutine on the
        // shared MonoBehaviourInstance.
        MonoBehaviourInstance.Instance.StartCoroutine(WaitAndPrint(5.0f));
        Debug.Log("ERASE INTERACTION SUCCESS = " + responseData.GetBool("success"));
    }

    private static IEnumerator WaitAndPrint(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        SyncCommand.SendUpdateEverything();
    }
}
