using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

public class RalmetecTests
{
	// A plain portal stand-in on 127.0.0.1: the run reaches it as the HTTP proxy, so the portal address in
	// the plug-in stays as written. It answers with a login and a password hash made from the token and uuid.
	[Fact]
	public void ManagerSignsInThroughThePortalStandIn()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string requested = null;
		Thread portal = new Thread(() =>
		{
			using (TcpClient client = listener.AcceptTcpClient())
			using (NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream);
				requested = reader.ReadLine().Split(' ')[1];
				while (reader.ReadLine() != string.Empty) { }
				Uri uri = new Uri(requested);
				string token = Query(uri, "cToken"), uuid = Query(uri, "cUuid");
				string hash = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(token + uuid))).Replace("-", "").ToLower();
				string body = "<xml><iResultado>0</iResultado><cDescripcion>OK</cDescripcion><iIDUsuario>7</iIDUsuario>"
					+ "<cLoginJuego>player_" + token + "</cLoginJuego><cMD5Password>" + hash + "</cMD5Password></xml>";
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: "
					+ Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				byte[] data = Encoding.UTF8.GetBytes(body);
				stream.Write(data, 0, data.Length);
			}
		});
		portal.Start();
		IWebProxy saved = WebRequest.DefaultWebProxy;
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		try
		{
			RALMETECManager manager = RALMETECManager.Instance;
			manager.GameID = "12";
			manager.Token = "tok42";
			Assert.Equal(string.Empty, manager.Login());
			portal.Join(5000);
			Assert.Equal("player_tok42", manager.GameLogin);
			string uuid = Query(new Uri(requested), "cUuid");
			Assert.False(string.IsNullOrEmpty(uuid));
			Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("tok42" + uuid))).Replace("-", "").ToLower(), manager.PassMd5);
			Assert.Equal("12", Query(new Uri(requested), "iIDJuego"));
		}
		finally
		{
			WebRequest.DefaultWebProxy = saved;
			listener.Stop();
		}
	}

	private static string Query(Uri uri, string name)
	{
		foreach (string pair in uri.Query.TrimStart('?').Split('&'))
			if (pair.StartsWith(name + "="))
				return pair.Substring(name.Length + 1);
		return null;
	}
}
