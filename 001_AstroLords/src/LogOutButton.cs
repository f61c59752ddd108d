/*
 * Logout button that first clears the stored login info. On the listed platform builds it then
 * quits outright. With mobile UI it asks for confirmation before logging out. Otherwise it lets
 * the user choose between quitting the game (true) and logging out of the account (false).
 */
using UnityEngine;
using Assets.Scripts.Base.Logic;

using Assets.Scripts.AstroLords.Config;

public class LogOutButton: MonoBehaviour
{
	#region cb action

	void OnClick()
	{
		LoginController.ClearLoginInfo();

		if( AppGlobalVariables.ForEvvitra || AppGlobalVariables.ForNorviVel || AppGlobalVariables.ForSteam || AppGlobalVariables.ForRALMETEC ) {
			Application.Quit();
			return;
		}

		if ( AppGlobalVariables.MobileUI ) {
			ConfirmationPopup.Show( ( confirmed ) => {
				if ( confirmed ) {
					BaseModel.LogOut(true, true, false, null);
				}
			}, AstroLordsLocalization.getValue( "EXIT_ACCOUNT_CONFIRMATION" ) );
		}
		else {
			ConfirmationPopup.ShowSelectBool( ( result ) => {
				if ( result ) {
					Application.Quit();
				}
				else {
					BaseModel.LogOut(true, true, false, null);
				}
			}, AstroLordsLocalization.getValue( "EXIT_GAME_OR_ACCOUNT_QUESTION" ), AstroLordsLocalization.getValue( "EXIT_GAME_OPTION" ), AstroLordsLocalization.getValue( "EXIT_ACCOUNT_OPTION" ) );
		}
	}

	#endregion
}
