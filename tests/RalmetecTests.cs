/*
 * Checks RALMETEC sign-in against a loopback HTTP listener that poses as the portal. PortalStandIn
 * starts the listener and points WebRequest.DefaultWebProxy at it, so the manager's portal request
 * lands there. The listener answers one request and records the URI that was asked for. The first
 * test calls RALMETECManager.Login directly and compares the login and hash the manager keeps with
 * what the listener built from the token and the uuid the client sent. The second test runs
 * RALMETECAuthManager against a started GameServer.Server and catches the outgoing login command
 * through ALNetwork.OnDataSent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using AstroLords.Tests;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

[Collection("PlayerLoop")]
public class RalmetecTests
{
	[Fact]
	public void ManagerSignsInThroughThePortalStandIn()
	{
		using (PortalStandIn portal = new PortalStandIn())
		{
			RALMETECManager manager = RALMETECManager.Instance;
			manager.GameID = "12";
			manager.Token = "tok42";
			// Login is expected to return an empty string when sign-in succeeds; the portal
			// request is over by the time it returns, since Requested is read right after.
			Assert.Equal(string.Empty, manager.Login());
			Assert.Equal("player_tok42", manager.GameLogin);
			// The uuid comes from the client, not the portal, and must be exactly 32 lowercase hex
			// digits.
			Assert.Matches("^[0-9a-f]{32}$", portal.Uuid);
			// With token tok42 and uuid U, the expected hash is the MD5 of "tok42U" as lowercase
			// hex, which is the same value the listener put in cMD5Password. So the manager must
			// keep the portal's hash unchanged.
			Assert.Equal(PortalStandIn.Hash("tok42" + portal.Uuid), manager.PassMd5);
			Assert.Equal("12", PortalStandIn.Query(portal.Requested, "iIDJuego"));
		}
	}

	// Signs in on a connection to the game server stand-in on 127.0.0.1.
	[Fact]
	public void AuthManagerSendsThePortalsLoginAndHashInTheLoginCommand()
	{
		using (PortalStandIn portal = new PortalStandIn())
		using (GameServer.Server server = new GameServer.Server(GameServer.Server.DefaultDataFolder, 0, 0))
		{
			PlayerLoop.Reset();
			server.Start();
			Frames.Connect(server);

			CommandData login = null;
			Action<CommandData> onSent = data => login = data;
			// Subscribed before StartAuthenticate so the login command cannot slip past. The event
			// is static, so the handler is removed in finally to keep it out of later tests.
			ALNetwork.OnDataSent += onSent;
			try
			{
				RALMETECManager.Instance.GameID = "12";
				RALMETECManager.Instance.Token = "tok7";
				Assert.True(new RALMETECAuthManager().StartAuthenticate((success, error) => { }));
				// Frames are pumped here because the command goes out during frame processing, not
				// inside StartAuthenticate.
				Frames.RunUntil(() => login != null);
			}
			finally
			{
				ALNetwork.OnDataSent -= onSent;
				// Disconnecting here lets the next test in the PlayerLoop collection start
				// unconnected.
				ALNetwork.Disconnect();
			}
			Assert.Equal(ServerCommand.Login, login.GetServerCommand());
			Assert.Equal("player_tok7", login.GetString("name"));
			Assert.Equal(PortalStandIn.Hash("tok7" + portal.Uuid), login.GetString("password"));
		}
	}

	// A plain portal stand-in on 127.0.0.1: the run reaches it as the HTTP proxy, so the portal address in
	// the plug-in stays as written. It answers one request with a login and a password hash made from the
	// token and uuid.
	sealed class PortalStandIn : IDisposable
	{
		/// <summary>
		/// Port 0 lets the system pick a free port, which the constructor reads back from
		/// LocalEndpoint.
		/// </summary>
		readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		/// <summary>
		/// Captured at field initialisation, before the constructor replaces the proxy, so Dispose
		/// can put the original back.
		/// </summary>
		readonly IWebProxy _savedProxy = WebRequest.DefaultWebProxy;
		public Uri Requested;

		public PortalStandIn()
		{
			_listener.Start();
			// Serve accepts exactly one connection on a background thread, so only the first
			// request is answered.
			new Thread(Serve) { IsBackground = true }.Start();
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port);
		}

		public string Uuid
		{
			get { return Query(Requested, "cUuid"); }
		}

		void Serve()
		{
			using (TcpClient client = _listener.AcceptTcpClient())
			using (NetworkStream stream = client.GetStream())
			{
				StreamReader reader = new StreamReader(stream);
				Uri uri = new Uri(reader.ReadLine().Split(' ')[1]);
				// Skips the header lines up to the blank line that ends them; any request body is
				// never read.
				while (reader.ReadLine() != string.Empty) { }
				string token = Query(uri, "cToken");
				string body = "<xml><iResultado>0</iResultado><cDescripcion>OK</cDescripcion><iIDUsuario>7</iIDUsuario>"
					+ "<cLoginJuego>player_" + token + "</cLoginJuego><cMD5Password>" + Hash(token + Query(uri, "cUuid")) + "</cMD5Password></xml>";
				// Content-Length counts the UTF-8 bytes of the body, not its characters.
				// "Connection: close" ends the reply when the socket closes at the end of the
				// using block.
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: "
					+ Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n");
				// Set before the reply is written, so a client that has read the answer finds
				// Requested filled.
				Requested = uri;
				stream.Write(head, 0, head.Length);
				byte[] data = Encoding.UTF8.GetBytes(body);
				stream.Write(data, 0, data.Length);
			}
		}

		public void Dispose()
		{
			WebRequest.DefaultWebProxy = _savedProxy;
			_listener.Stop();
		}

		/// <summary>
		/// BitConverter gives "AB-01-..."; removing the dashes and lowering the case yields the
		/// 32-character "ab01..." form the asserts compare.
		/// </summary>
		public static string Hash(string text)
		{
			return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
		}

		/// <summary>
		/// Returns the raw text after "name=" with no URL decoding, takes the first match, and
		/// returns null when the name is absent. The "=" in the prefix keeps cToken from matching a
		/// longer name such as cTokenX.
		/// </summary>
		public static string Query(Uri uri, string name)
		{
			foreach (string pair in uri.Query.TrimStart('?').Split('&'))
				if (pair.StartsWith(name + "="))
					return pair.Substring(name.Length + 1);
			return null;
		}
	}
}
