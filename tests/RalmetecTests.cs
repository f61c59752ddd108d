using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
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
			Assert.Equal(string.Empty, manager.Login());
			Assert.Equal("player_tok42", manager.GameLogin);
			Assert.False(string.IsNullOrEmpty(portal.Uuid));
			Assert.Equal(PortalStandIn.Hash("tok42" + portal.Uuid), manager.PassMd5);
			Assert.Equal("12", PortalStandIn.Query(portal.Requested, "iIDJuego"));
		}
	}

	// Signs in on a connection to a TLS listener on 127.0.0.1 that stands in for the game server.
	[Fact]
	public void AuthManagerSendsThePortalsLoginAndHashInTheLoginCommand()
	{
		using (PortalStandIn portal = new PortalStandIn())
		using (ServerStandIn server = new ServerStandIn())
		{
			PlayerLoop.Reset();
			new GameObject("network").AddComponent<MonoBehaviourInstance>();
			new ALNetwork(new List<string> { "127.0.0.1" }, server.Port, server.Port, false);
			bool connected = false;
			ALNetwork.Connect(success => connected = success);
			RunFramesUntil(() => connected);

			CommandData login = null;
			Action<CommandData> onSent = data => login = data;
			ALNetwork.OnDataSent += onSent;
			try
			{
				RALMETECManager.Instance.GameID = "12";
				RALMETECManager.Instance.Token = "tok7";
				Assert.True(new RALMETECAuthManager().StartAuthenticate((success, error) => { }));
				RunFramesUntil(() => login != null);
			}
			finally
			{
				ALNetwork.OnDataSent -= onSent;
				ALNetwork.Disconnect();
			}
			Assert.Equal(ServerCommand.Login, login.GetServerCommand());
			Assert.Equal("player_tok7", login.GetString("name"));
			Assert.Equal(PortalStandIn.Hash("tok7" + portal.Uuid), login.GetString("password"));
		}
	}

	static void RunFramesUntil(Func<bool> condition)
	{
		DateTime deadline = DateTime.UtcNow.AddSeconds(20);
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < deadline, "timed out");
			PlayerLoop.RunFrame();
			Thread.Sleep(10);
		}
	}

	// A plain portal stand-in on 127.0.0.1: the run reaches it as the HTTP proxy, so the portal address in
	// the plug-in stays as written. It answers one request with a login and a password hash made from the
	// token and uuid.
	sealed class PortalStandIn : IDisposable
	{
		readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		readonly IWebProxy _savedProxy = WebRequest.DefaultWebProxy;
		public Uri Requested;

		public PortalStandIn()
		{
			_listener.Start();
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
				while (reader.ReadLine() != string.Empty) { }
				string token = Query(uri, "cToken");
				string body = "<xml><iResultado>0</iResultado><cDescripcion>OK</cDescripcion><iIDUsuario>7</iIDUsuario>"
					+ "<cLoginJuego>player_" + token + "</cLoginJuego><cMD5Password>" + Hash(token + Query(uri, "cUuid")) + "</cMD5Password></xml>";
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: "
					+ Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n");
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

		public static string Hash(string text)
		{
			return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLower();
		}

		public static string Query(Uri uri, string name)
		{
			foreach (string pair in uri.Query.TrimStart('?').Split('&'))
				if (pair.StartsWith(name + "="))
					return pair.Substring(name.Length + 1);
			return null;
		}
	}

	// Takes the client's TLS connection and reads what it sends. Its certificate (for 127.0.0.1) is trusted
	// for the test's run through Mono's user trust folder, under its OpenSSL subject hash.
	sealed class ServerStandIn : IDisposable
	{
		readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		readonly X509Certificate2 _certificate = new X509Certificate2(Convert.FromBase64String(CertificatePfx), "");
		readonly string _trustFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
			".mono", "new-certs", "Trust", "4270f4c3.0");

		public ServerStandIn()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_trustFile));
			File.WriteAllText(_trustFile, "-----BEGIN CERTIFICATE-----\n"
				+ Convert.ToBase64String(_certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
		}

		void Serve()
		{
			try
			{
				using (TcpClient client = _listener.AcceptTcpClient())
				using (SslStream tls = new SslStream(client.GetStream(), false))
				{
					tls.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
					byte[] buffer = new byte[65536];
					while (tls.Read(buffer, 0, buffer.Length) > 0) { }
				}
			}
			catch (Exception)
			{
				// The client closed the connection or the test ended.
			}
		}

		public void Dispose()
		{
			_listener.Stop();
			File.Delete(_trustFile);
		}

		// A self-signed certificate and key for 127.0.0.1 made for this test alone.
		const string CertificatePfx =
			"MIIJiQIBAzCCCU8GCSqGSIb3DQEHAaCCCUAEggk8MIIJODCCA+8GCSqGSIb3DQEHBqCCA+AwggPcAgEAMIID1QYJKoZIhvcNAQcB" +
			"MBwGCiqGSIb3DQEMAQMwDgQIGm7dKG8tVYgCAggAgIIDqGWhWnp0lcsUO722CDXmretWWJzBj2t8R2MtHn2x4jVdQ9JaLJb8Zw0h" +
			"5XMs6JvrIwYfmBfpvsNjGLaiyWH+1a2CW/smhDEu5PGT5v7vv2BNKQT5sQpRQ0YpVvS/7MY0rFn3TTjfM0+UEhP0B2uENITaX4TY" +
			"ZpnMgFd119RaLjrdhx+mKuY5WiQTaCvdw4ZEV3YEHbQrvpndrussALanPp41n9POs/yWNf4EZC3vUB17GqAREEueYVqNBDjyleFV" +
			"jAdgDrq5iT23ISYQqpe6WNgd7KCcCQCrp/Cbx2a5/O44/H9PVDEi8TL6JIBF5k7eq61EeM+tH6fr1wugdvxQ7e/Km/XxoCd/yx6X" +
			"E7Ip1YfWCfx0QZTA4Koevh3UluChRLSsJti6v+Ifbg4Puy9szv6olD96Lpi6qHNs77dfW66J7WQwpcn/unXgl4ElYK0TZW93PBfp" +
			"gvuV8gQ2IIwnpdIRtoBB/EitE22lelfi3qq41tu/8kRkQ3FQ3oxLLqHt2rlD1ipIdJNwhrmRZ8KzTO803NBKcao892poBCtHZ1RH" +
			"GkPtXUAMi/iu5xUjtxqlQjgj9nUZBiw9Xte75wjqkLXuUUCLM53Jx1e7VZWM0WojDND/+X2DMKyKOTFoY+FwrjCXtySa2e80jRlV" +
			"2xhIeZVBEhKUV+zLJfU0HQ0afWYz6cmb+q+Mgv4uV+PIS0h/YxVHfVIxU3ulMQPsHWdqgPs06vVrNcuJRzebukLPpW6GPYbRM1LM" +
			"H82ao9r8vLxLlybEnM5wRHUvh1vZ4s5P5Lld73VoYsBN6ugh86Ar1uJ9H6Qay2Qyk7LR7x6lXom9CupWOKiVfrVQqto7yGoRWzJX" +
			"yZPVFW13NCh2UmKtcrBEpAiPBkwuZh1xEcwbFyZDtPrXeEfVvlQT/Im+6MwPJeGLMYDuPOe9Gc1H4hRbdQ18ADEzXahwn7bbd3ln" +
			"TdHlVyV2S1Cmd7qkHoOuRxwz+wk5sV6gKNcn0CmMOT+dRMu1uVAoZ03UEn1QalT85dTPnq+qkGpfc3gjIjD4a8UU55WhCR0/cNa0" +
			"QPclpNRH5hNqxDKIUOcmjqeM8rxLX+d1gu0sPEEoBHd3mFLg6RGOPxRxyIxH8aAwwZrTenA4/d0DsQocCA4Tp2P2c+YtNTI8zZMF" +
			"7YreENsUat3EolLlboQDLIaPtKv+hg+KRB26gVapT+S6lksyzzWI8LFVfttWe+TXdr5bmIn/Plg69EteXbovITP1/qls7jCCBUEG" +
			"CSqGSIb3DQEHAaCCBTIEggUuMIIFKjCCBSYGCyqGSIb3DQEMCgECoIIE7jCCBOowHAYKKoZIhvcNAQwBAzAOBAiBZIblHYBbhgIC" +
			"CAAEggTIt/eOSUue3rj9DQgE+5SzxwqlJ5oO9AsBjhPlwSnYnja2MrwQe779DYRjFRTmScj+FHRsxW/ItbntCMvJv3iyW82sSz2P" +
			"H+36M7rtM5dlSP/KJJy2gBoh1gHBHisnfJrWQ4MVBk7qtGWyOF8U6vCwMB834kZu3zO4Zy7/Ra/UPNcoOf29u8bgOvKIdQuRegIq" +
			"dhFWqa2PlXD6c4Zl3ImoEnBD4Ro/yPJzuSSQgAOgeKwnxCIZdtZMm0SG3dNRvrAYiwvFflVRCiFLsd64qt11yYt0pogFEhMF2dsp" +
			"CeBYX6Gyw+Fj8S1+n7ilFa8sveAq3qukNZamdS0kanqZQfM6M/FGICl+shHb7nzaOj6wAbRzG068seiDeCB6znN6wXaSvX7WIvhL" +
			"dgyDOoqerA8VlDul3aLSX9kZ+L5N5cCqW2BSFKgZSPdFefQ124O/JFCgwQBjgrMgu7MO1UvniZ877r7SI7ImeZnylY6MEJeD9AKW" +
			"qbB8FZbYjUCD8bs5Vwsr04Jg56rwKKRMcIGdq4F2a82yl2B69M/WWUN2hn/bgHS8roJmhc7WVmIe6e1XG/9/yNybdD021e5WdBDu" +
			"Eakm4FFToLrWgOpQgbuo2dNmfpGbMAWeChtkrzh+IrmigU/sNEYa/gqVEaHJ5eJN5TzVCjPj4wHglpJmNv+TM0UTZ1e5GqoLAk4b" +
			"gg3IenJXdVvxNRNN8JCLw0D38p3kKPYYlElm9SCq+z19vAglM3ijjJvTvlwVAQ09kb+i8iyCzXrLslYlp0/XqvBaN/VImsVrA+7z" +
			"NjMrxNv1vqu7kbSWRvKYRMeyj9jJwDSc7jzb2WJI9hU5DJjWnuCC9Op45aMRdcE5deqvUT72BFO+0Qztofh6Rbh2wYpXrS8q3b22" +
			"DDsfnW2Zszqp6EYoUsvHntvBra4TL5L565+xK3wNq16LGFc6Eehb0CR1C+hLBbUMDnsHMrA9rgu4AJ17bdRt7l6y8p5EHU736ply" +
			"/iztSQKXkulczM+CECo7LM2gip1aUOwKluMk7s/6ffMRQargLGmzmdrj7s+yFM2gKSRBFY/ox6zHT/nIscX/+r7+i2dCowVYB+XK" +
			"xLYL2ehu8WgmtWgwpkTQooajxpqQXvHuw+zdrx+ATQ7UmfOj9dnxI8UiUJ6f6HSJdpvdMBr94auehWBY4hWf0M06DcnCWMrRyn8c" +
			"9yWA+Q6GI/QX5Ol+dc7JWHB4fb+S1Se6jWoBbenRcc1JorTNeA1gLBA2uXjZxuSX3WoqCr8mshH83HA2XMXjjhnzZJ6Hrlkpz48b" +
			"jERf1aQ5tVbdeM2c1xFnrhoLtJxlk86Av8SA6/WiZuoCT0tbPgcvvLAloQuwTT1oPuNgkStiNQqCxEOJ877pYm0WrU0eI5izmCRY" +
			"y/aeopTCEor2yB1r91CF3pHv8Jgsa3p4FeD0MW+bYS8ksDodhe+7vnCeE3ite8XfE3IEAxt/4FiZNW3LM6rzP9/YNccxpOseDU6J" +
			"VxJE3Hb2R0smats0apeH9c8skVa+3SJBKjbVw9gxDDzpD9W86mbMTcxk15TyedHZ1CK8BZB/J6i6IfhJeToVFSkx7evBd3B7rV7x" +
			"BT1rpBSEsooZTTM+6cCAasm+Yp5j5CgP4Jq2p66lMSUwIwYJKoZIhvcNAQkVMRYEFFiTipsHv/HJWeC0DMD4tUmmg0aQMDEwITAJ" +
			"BgUrDgMCGgUABBSAgCicgj6KN6lfSKeTVsxAznL8TgQI3iM7vGNk4tQCAggA";
	}
}
