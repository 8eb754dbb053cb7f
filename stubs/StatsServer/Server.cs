// Stands in for the game's stats server (NetTransporter posts to it): HTTP on loopback, one route a destination.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StatsServer
{
	/// <summary>
	/// Listens on 127.0.0.1 only. Each request is a form post to /&lt;destination&gt; with the fields "data" (JSON)
	/// and "hash" (the SHA1 of data, as NetTransporter sends it). Sends are kept in a Store; gets are answered
	/// from it. The answer is plain text: JSON, "ok" for a send, "empty" when there is no news.
	/// </summary>
	public class Server
	{
		private HttpListener m_Listener;
		private Task m_Loop;
		private readonly Store m_Store = new Store();

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
		public Store Store { get { return m_Store; } }

		//-------------------------------------------------------------------------------------
		/// <summary>Starts listening on the port; 0 takes a free one.</summary>
		public void Start(int port = 0)
		{
			if (m_Listener != null)
			{
				throw new InvalidOperationException("StatsServer: already started");
			}
			Port = port != 0 ? port : FreePort();
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add(Url);
			m_Listener.Start();
			m_Loop = Task.Run(Loop);
		}

		public void Stop()
		{
			if (m_Listener == null)
			{
				return;
			}
			HttpListener listener = m_Listener;
			m_Listener = null;
			listener.Close();
			try
			{
				m_Loop.Wait(2000);
			}
			catch (AggregateException)
			{
			}
		}

		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		//-------------------------------------------------------------------------------------
		private async Task Loop()
		{
			HttpListener listener = m_Listener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return; // closed
				}
				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("StatsServer: " + e.Message);
					try
					{
						Reply(context, 500, "error");
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void Serve(HttpListenerContext context)
		{
			string strDestination = context.Request.Url.AbsolutePath.Trim('/');
			Dictionary<string, string> vFields = ReadForm(context.Request);

			string strData;
			vFields.TryGetValue("data", out strData);
			strData = strData ?? string.Empty;
			string strHash;
			vFields.TryGetValue("hash", out strHash);

			// a post whose hash is not the SHA1 of its data is refused
			if (!string.Equals(strHash, Sha1Hex(strData), StringComparison.OrdinalIgnoreCase))
			{
				Reply(context, 403, "error");
				return;
			}

			string strAnswer = m_Store.Handle(strDestination, strData);
			if (strAnswer == null)
			{
				Reply(context, 404, "error");
				return;
			}
			Reply(context, 200, strAnswer);
		}

		private static void Reply(HttpListenerContext context, int status, string strText)
		{
			byte[] vBytes = Encoding.UTF8.GetBytes(strText);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = vBytes.Length;
			context.Response.OutputStream.Write(vBytes, 0, vBytes.Length);
			context.Response.OutputStream.Close();
		}

		//-------------------------------------------------------------------------------------
		/// <summary>The fields of a url-encoded form post, as WWWForm sends them (and of the query).</summary>
		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> vFields = new Dictionary<string, string>();
			ParseUrlEncoded(request.Url.Query.TrimStart('?'), vFields);
			if (!request.HasEntityBody)
			{
				return vFields;
			}

			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				ParseUrlEncoded(reader.ReadToEnd(), vFields);
			}
			return vFields;
		}

		private static void ParseUrlEncoded(string strText, Dictionary<string, string> vFields)
		{
			foreach (string strPair in strText.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int nEq = strPair.IndexOf('=');
				string strKey = nEq < 0 ? strPair : strPair.Substring(0, nEq);
				string strValue = nEq < 0 ? string.Empty : strPair.Substring(nEq + 1);
				vFields[WebUtility.UrlDecode(strKey)] = WebUtility.UrlDecode(strValue);
			}
		}

		public static string Sha1Hex(string strData)
		{
			byte[] vHash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(strData));
			return Convert.ToHexString(vHash).ToLowerInvariant();
		}
	}
}
