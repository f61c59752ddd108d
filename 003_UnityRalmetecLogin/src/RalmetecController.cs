/*
 * Logs in from command-line values when the scene starts and shows the outcome on text meshes.
 * Start reads the token and game id through RalmetecLogin and calls its login. It then turns the
 * returned text into a RalmetecData by pulling out each tag's text with plain string searches, and
 * copies those fields onto the meshes. When no token is given, or the login returns nothing, only
 * the status and description meshes are set, to -1 or -2.
 */
using UnityEngine;  

namespace UnityRalmetecLogin
{

	class RalmetecController : MonoBehaviour
	{
		public TextMesh RalmetecLoginGameId = new TextMesh();
		public TextMesh RalmetecLoginToken = new TextMesh();
		public TextMesh RalmetecLoginStatus = new TextMesh();  //Status
		public TextMesh RalmetecLoginDescription = new TextMesh();
		public TextMesh RalmetecLoginUserId = new TextMesh();
		public TextMesh RalmetecLoginGameUserId = new TextMesh();
		public TextMesh RalmetecLoginGameLogin = new TextMesh();
		public TextMesh RalmetecLoginGameNick = new TextMesh();
		public TextMesh RalmetecLoginPassMd5 = new TextMesh();
		public TextMesh RalmetecLoginLanguage = new TextMesh();  //ESP




		// Use this for initialization
		void Start()
		{

			string token = RalmetecLogin.getTokenFromCommandLine();
			string gameId = RalmetecLogin.getGameIDFromCommandLine();

			// The game id is not checked, so an empty one is passed on unchanged.
			if (token.Length > 0)
			{
				string solologin_result = RalmetecLogin.doRalmetecLogin(gameId, token);

				// doRalmetecLogin returns "" both when the device UUID lookup fails and when the
				// request fails, so either case ends here as -2.
				if (solologin_result.Length > 0)
				{
					RalmetecLoginGameId.text = gameId;
					RalmetecLoginToken.text = token;

					// Status and description come from the response here, so an error reported by
					// the service shows its own code rather than -1 or -2.
					RalmetecController.RalmetecData ralmetecData = createRalmetecDataFromXml(solologin_result);
					RalmetecDataToVars(ralmetecData);


				}
				else
				{
					RalmetecLoginStatus.text= "-2";
					RalmetecLoginDescription.text= "Undefined error, no result obtained when request login. Check RalmetecLib.dll is available";

				}


			}
			else
			{
				RalmetecLoginStatus.text= "-1";
				RalmetecLoginDescription.text= "You must define command line params -idctoken and -idcgameid";
			}
		}

		/// <summary>
		/// Int fields hold -1 when their tag is missing or is not a number, and string fields hold
		/// "" when their tag is missing.
		/// </summary>
		public class RalmetecData {
			public int resultado; //Status
			public string descripcion;
			public int idUsuario;
			public string idUsuarioJuego;
			public string loginJuego;
			public string nickJuego;
			public string md5Password;
			public string idioma;  //ESP
		};

		void RalmetecDataToVars(RalmetecController.RalmetecData ralmetecData)
		{
			RalmetecLoginStatus.text = ralmetecData.resultado+"";
			RalmetecLoginDescription.text = ralmetecData.descripcion;
			RalmetecLoginUserId.text = ralmetecData.idUsuario+"";
			RalmetecLoginGameUserId.text = ralmetecData.idUsuarioJuego;
			RalmetecLoginGameLogin.text = ralmetecData.loginJuego;
			RalmetecLoginGameNick.text = ralmetecData.nickJuego;
			RalmetecLoginPassMd5.text = ralmetecData.md5Password;
			RalmetecLoginLanguage.text= ralmetecData.idioma;
			
		}

		RalmetecController.RalmetecData createRalmetecDataFromXml(string xmlData)
		{
			RalmetecController.RalmetecData ralmetecData = new RalmetecData();
			ralmetecData.resultado = getXmlFieldInt(xmlData, "iResultado");
			ralmetecData.descripcion = getXmlFieldStr(xmlData, "cDescripcion");
			ralmetecData.idUsuario = getXmlFieldInt(xmlData, "iIDUsuario");
			ralmetecData.idUsuarioJuego = getXmlFieldStr(xmlData, "cIDUsuarioJuego");
			ralmetecData.loginJuego = getXmlFieldStr(xmlData, "cLoginJuego");
			ralmetecData.nickJuego = getXmlFieldStr(xmlData, "cNickJuego");
			ralmetecData.md5Password = getXmlFieldStr(xmlData, "cMD5Password");
			ralmetecData.idioma = getXmlFieldStr(xmlData, "cIdioma");


			return ralmetecData;
		}

		/// <summary>
		/// Any parse failure yields -1, including the "" returned for a missing tag. For example,
		/// "&lt;iResultado&gt;7&lt;/iResultado&gt;" gives 7, while a response with no iResultado
		/// tag gives "" and so -1.
		/// </summary>
		int getXmlFieldInt(string xmlData, string tagName)
		{
			int tmp = -1;
			string tmpStr = getXmlFieldStr(xmlData, tagName);

			try
			{
				tmp = int.Parse(tmpStr);
			} 
			catch (System.Exception ex)
			{
				Debug.Log("Exception when reading in xml response int value "+tagName+": "+tmpStr+"\n");
				Debug.Log(ex.StackTrace);
				tmp = -1;  //Invalid value
			}
			
			return tmp;
		}




		/// <summary>
		/// Takes the text between the first opening tag and the first closing tag of that name,
		/// with no XML parsing or entity decoding. For "&lt;cNickJuego&gt;abc&lt;/cNickJuego&gt;",
		/// index 0 plus the 12-character opening tag gives 12 and the closing tag starts at 15, so
		/// Substring(12, 3) is "abc". If either tag is missing the result is "".
		/// </summary>
		string getXmlFieldStr(string xmlData, string tagName)
		{
			string fieldValue = "";
			string tagBegin = "<"+ tagName +">";
			int index = xmlData.IndexOf(tagBegin);
			if (index >= 0)
			{
				string tagEnd = "</"+ tagName +">";
				int indexEnd = xmlData.IndexOf(tagEnd);
				if (indexEnd >= 0)
				{
					index = index + tagBegin.Length;
					fieldValue = xmlData.Substring(index, indexEnd-index);
				}
			}
			return fieldValue;
		}

	}
}
