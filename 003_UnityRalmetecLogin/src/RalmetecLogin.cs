/*
 * Carries out the login exchange behind the controller. doRalmetecLogin first asks the native
 * RalmetecLib for a device UUID. On a zero status it builds a query URL from the token, UUID and
 * game id, fetches it synchronously, and returns the body, or "" on any failure. The command-line
 * helpers return the argument that follows a given flag, or "" when the flag is absent.
 */
using UnityEngine;
using System.Text;
using System.Runtime.InteropServices;

namespace UnityRalmetecLogin
{
	
	public class RalmetecLogin
	{
		[DllImport("RalmetecLib", EntryPoint="getRalmetecUuid", 
		           CallingConvention=CallingConvention.StdCall)]
		static extern System.IntPtr getRalmetecUuid(
			StringBuilder uuid );
		
		[DllImport("RalmetecLib", EntryPoint="getRalmetecInfo", 
		           CallingConvention=CallingConvention.StdCall)]
		static extern System.IntPtr getRalmetecInfo(
			StringBuilder gameid,
			StringBuilder token,	
			StringBuilder iduserRALMETEC,
			StringBuilder accountid,
			StringBuilder nick,
			StringBuilder login,
			StringBuilder pass );
		
		public static string doRalmetecLogin(string gameID, string token)
		{
			string solologin_result = "";
			
			Debug.Log("version UnityRalmetecLogin.dll: 160901 \n");
			
			string strUUID;
			int uuid_result;

			
			// Made with its capacity: Mono gives a builder grown past its first block back from the
			// call without that block.
			StringBuilder uuid = new StringBuilder(100);
			uuid.Append(' ', 100);
			
			// The native return value is read as a status, and only 0 goes on to the request.
			uuid_result = getRalmetecUuid(uuid).ToInt32();
			
			if(uuid_result == 0)
			{
				strUUID = uuid.ToString();
				
				StringBuilder urlstlb = new StringBuilder();
				urlstlb.Append("http://www.gameportal.example/unilogin/solologinjuegoacceso.php");
				// Token, UUID and game id are appended as given, with no URL escaping.
				urlstlb.Append("?cToken=").Append(token);
				urlstlb.Append("&cUuid=").Append(strUUID);
				urlstlb.Append("&xmlFormat=").Append("1");
				urlstlb.Append("&iIDJuego=").Append(gameID);
				

				try
				{
					// Blocks the calling thread until the whole response is read. A network or
					// HTTP error status surfaces as an exception that is caught below, which
					// leaves the result as "".
					solologin_result = getHttpRequest(urlstlb.ToString());
					
				}
				catch (System.Exception ex)
				{
					Debug.Log("Exception when calling Ralmetec url: "+ex.Message);
					 
				}
				
			}
			else
			{
				//No se pudo obtener UUID que identifica al dispositivo
				Debug.Log("Error returned by RalmetecLib. Status="+uuid_result);
			}
			
			return solologin_result;
			
		}
		
		static string getHttpRequest(string uri)
		{
			System.Net.WebRequest webRequest = System.Net.WebRequest.Create(uri);
			System.Net.WebResponse webResponse = webRequest.GetResponse();
			System.IO.StreamReader responseReader = new System.IO.StreamReader (webResponse.GetResponseStream());
			string responseData = responseReader.ReadToEnd ();
			responseReader.Close();
			webResponse.Close();
			
			return responseData;
		}

		public static string getTokenFromCommandLine()
		{
			return getParamFromCommandLine("-idctoken");

		}

		public static string getGameIDFromCommandLine()
		{
			return getParamFromCommandLine("-idcgameid");
			
		}

		/// <summary>
		/// When a flag appears more than once, the last match wins. A flag at the end of the list
		/// has no following item, so index equals args.Length and "" is returned. For example,
		/// "-idcgameid 5" gives "5".
		/// </summary>
		static string getParamFromCommandLine(string paramName)
		{		
			string paramValue = "";
			string[] args = System.Environment.GetCommandLineArgs();
			int index = -1;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i].Equals(paramName))
				{
					index = i+1;
				} 
				
			}
			
			if (index >= 0 && index < args.Length)
			{
				paramValue = args [index];
			}
			
			return paramValue;

		}

		

	}
}
