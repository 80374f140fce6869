// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>
	/// An HTTP request run in the background on HttpClient (file:// URLs read the file). A coroutine that yields it
	/// resumes once isDone. error is null on success, else e.g. "404 Not Found" or the exception's message.
	/// </summary>
	public class WWW : IDisposable {
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { ConnectCallback = Connect });

		/// <summary>
		/// Opens the connection of a request. Names under "localhost" are this machine (RFC 6761), as a
		/// device's resolver answers them; other names go to the system's resolver.
		/// </summary>
		static async ValueTask<Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token) {
			string host = context.DnsEndPoint.Host;
			bool local = host == "localhost" || host.EndsWith(".localhost", StringComparison.OrdinalIgnoreCase);
			System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp) { NoDelay = true };
			try {
				if (local)
					await socket.ConnectAsync(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, context.DnsEndPoint.Port), token).ConfigureAwait(false);
				else
					await socket.ConnectAsync(context.DnsEndPoint, token).ConfigureAwait(false);
				return new System.Net.Sockets.NetworkStream(socket, true);
			} catch {
				socket.Dispose();
				throw;
			}
		}

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>A GET request.</summary>
		public WWW(string url) : this(url, null, null) {
		}

		/// <summary>A POST of the form.</summary>
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) {
		}

		/// <summary>A POST of the bytes.</summary>
		public WWW(string url, byte[] postData) : this(url, postData, null) {
		}

		/// <summary>A POST of the bytes with the headers (a GET when postData is null).</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			Task.Run(() => Send(url, postData, headers));
		}

		/// <summary>Downloads the URL; there is no cache and no bundle can be built, so assetBundle stays null.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }

		/// <summary>Whether the request has finished, well or not.</summary>
		public bool isDone { get { return m_Done; } }

		/// <summary>Null on success; else the status ("404 Not Found") or the failure's message.</summary>
		public string error { get { return m_Done ? m_Error : null; } }

		/// <summary>The response body (empty until done).</summary>
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

		/// <summary>The response body as UTF-8 text (empty until done).</summary>
		public string text { get { return new TextAsset(bytes).text; } }

		/// <summary>The response headers, names compared without case, plus "STATUS" ("HTTP/1.1 200 OK").</summary>
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_Headers : new Dictionary<string, string>(); } }

		/// <summary>A new blank texture of the image's size (nothing is decoded).</summary>
		public Texture2D texture { get { return Resources.BlankTexture(bytes); } }

		/// <summary>Always null: no bundle can be built here.</summary>
		public AssetBundle assetBundle { get { return null; } }

		/// <summary>Cancels the request if it is still running.</summary>
		public void Dispose() {
			if (m_Done) return;
			try {
				m_Cancel.Cancel();
			} catch (ObjectDisposedException) {
			}
		}

		/// <summary>Escapes the text for a URL: UTF-8, space as '+', other reserved characters as %xx.</summary>
		public static string EscapeURL(string s) {
			if (s == null) return null;
			return System.Web.HttpUtility.UrlEncode(s);
		}

		async Task Send(string address, byte[] postData, Dictionary<string, string> headers) {
			try {
				Uri uri = new Uri(address);
				if (uri.IsFile) {
					m_Bytes = await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token).ConfigureAwait(false);
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri)) {
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (headers != null) {
						foreach (KeyValuePair<string, string> h in headers) {
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
								request.Content.Headers.Remove(h.Key);
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
					}
					using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token).ConfigureAwait(false)) {
						m_Bytes = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token).ConfigureAwait(false);
						Dictionary<string, string> received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) received[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) received[h.Key] = string.Join(", ", h.Value);
						string status = (int)response.StatusCode + " " + response.ReasonPhrase;
						received["STATUS"] = "HTTP/" + response.Version + " " + status;
						m_Headers = received;
						if (!response.IsSuccessStatusCode) m_Error = status;
					}
				}
			} catch (OperationCanceledException) {
				m_Error = "Request aborted";
			} catch (Exception e) {
				m_Error = e.Message;
			} finally {
				m_Done = true;
			}
		}
	}
}
