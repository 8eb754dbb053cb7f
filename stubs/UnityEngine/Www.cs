// Stands in for the Unity engine: WWW and WWWForm (real HTTP requests, and file:// reads, in the background).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Only string fields, always sent url-encoded; Unity's WWWForm also takes binary data and then
	/// posts multipart/form-data.
	/// </summary>
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public WWWForm()
		{
		}

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		// The fields, application/x-www-form-urlencoded.
		public byte[] data
		{
			get
			{
				StringBuilder body = new StringBuilder();
				foreach (KeyValuePair<string, string> pair in m_Fields)
				{
					if (body.Length > 0)
					{
						body.Append('&');
					}
					body.Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				result["Content-Type"] = "application/x-www-form-urlencoded";
				return result;
			}
		}
	}

	// A request started when made; a coroutine that yields it waits until isDone.
	public sealed class WWW
	{
		static readonly HttpClient s_Client = CreateClient();

		readonly string m_strUrl;
		volatile bool m_bDone;
		byte[] m_Bytes = new byte[0];
		string m_strError;

		public WWW(string url)
		{
			m_strUrl = url;
			Start(null, null);
		}

		public WWW(string url, WWWForm form)
		{
			m_strUrl = url;
			Start(form.data, form.headers);
		}

		public bool isDone
		{
			get { return m_bDone; }
		}

		// Null while under way and on success; the reason when the request failed or the server answered with an error status.
		public string error
		{
			get { return m_bDone ? m_strError : null; }
		}

		// The body received (empty until done, and on error).
		public byte[] bytes
		{
			get { return m_bDone ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] data = bytes;
				return data.Length == 0 ? "" : Encoding.UTF8.GetString(data);
			}
		}

		// A new texture from the body each time, as the engine does (an 8x8 placeholder when the body is not an image).
		public Texture2D texture
		{
			get
			{
				Texture2D result = new Texture2D(2, 2);
				result.LoadImage(bytes);
				return result;
			}
		}

		void Start(byte[] postData, Dictionary<string, string> headers)
		{
			Task.Run(() => Run(postData, headers));
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri;
				if (string.IsNullOrEmpty(m_strUrl) || !Uri.TryCreate(m_strUrl, UriKind.Absolute, out uri))
				{
					m_strError = "<url> malformed";
					return;
				}
				if (uri.IsFile)
				{
					m_Bytes = await File.ReadAllBytesAsync(uri.LocalPath);
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> header in headers)
						{
							if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
							{
								if (request.Content != null)
								{
									request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
								}
							}
							else
							{
								request.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					using (HttpResponseMessage response = await s_Client.SendAsync(request))
					{
						if (!response.IsSuccessStatusCode)
						{
							m_strError = (int)response.StatusCode + " " + response.ReasonPhrase;
							return;
						}
						m_Bytes = await response.Content.ReadAsByteArrayAsync();
					}
				}
			}
			catch (Exception e)
			{
				m_Bytes = new byte[0];
				m_strError = e is OperationCanceledException ? "Request aborted or timed out" : e.Message;
			}
			finally
			{
				m_bDone = true;
			}
		}

		static HttpClient CreateClient()
		{
			HttpClient client = new HttpClient();
			client.Timeout = TimeSpan.FromSeconds(30);
			return client;
		}
	}
}
