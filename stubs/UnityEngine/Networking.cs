// Stands in for UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest: real HTTP (sync) or file reads, with GAME_HOSTS rewrites.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	static class Http
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

		internal static string Rewrite(string url)
		{
			string map = Environment.GetEnvironmentVariable("GAME_HOSTS");
			// GAME_HOSTS holds comma-separated host=target or host=target:port pairs; a matching
			// host is sent to the target over plain http, on port 80 by default, which Unity never
			// does.
			if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return url;
			foreach (string pair in map.Split(','))
			{
				string[] kv = pair.Split('=');
				if (kv.Length != 2 || !string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase)) continue;
				string[] hp = kv[1].Trim().Split(':');
				var b = new UriBuilder(u) { Scheme = "http", Host = hp[0], Port = hp.Length > 1 ? int.Parse(hp[1]) : 80 };
				return b.Uri.ToString();
			}
			return url;
		}

		// Returns the status code (0 when no answer) and fills body and error.
		internal static long Send(string url, string method, byte[] upload, Dictionary<string, string> headers, out byte[] body, out string error)
		{
			body = null; error = null;
			if (string.IsNullOrEmpty(url)) { error = "URL is empty"; return 0; }
			bool http = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
			if (!http)
			{
				string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
				if (File.Exists(path)) { body = File.ReadAllBytes(path); return 200; }
				error = "Cannot open file " + path;
				return 0;
			}
			if (!ConsoleEngine.NetworkOn) { error = "Cannot resolve destination host"; return 0; }
			try
			{
				var req = new HttpRequestMessage(new HttpMethod(method), Rewrite(url));
				if (upload != null) req.Content = new ByteArrayContent(upload);
				if (headers != null)
					foreach (var h in headers)
					{
						if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { req.Content ??= new ByteArrayContent(new byte[0]); req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (HttpResponseMessage res = client.Send(req))
				{
					body = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
					return (long)res.StatusCode;
				}
			}
			catch (Exception e) { error = e.InnerException?.Message ?? e.Message; return 0; }
		}
	}

	public class WWW
	{
		readonly byte[] data;
		public WWW(string url)
		{
			// The whole download finishes inside the constructor, unlike Unity's WWW, which loads
			// in the background.
			Http.Send(url, "GET", null, null, out data, out string err);
			error = err;
		}
		public string error { get; }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (data != null) t.LoadImage(data); return t; } }
	}
}

namespace UnityEngine.Networking
{
	public class UploadHandler { internal byte[] data; }
	public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

	public class DownloadHandler
	{
		internal byte[] bytesData;
		public string text { get { return bytesData == null ? "" : Encoding.UTF8.GetString(bytesData); } }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequest
	{
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public string url { get; set; }
		public string method { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public void SetRequestHeader(string name, string value) { headers[name] = value; }

		public AsyncOperation Send()
		{
			// The request completes before Send returns and its error text is dropped, unlike
			// Unity, which runs it in the background.
			responseCode = Http.Send(url, method, uploadHandler?.data, headers, out byte[] body, out _);
			if (downloadHandler != null) downloadHandler.bytesData = body;
			return new AsyncOperation();
		}
	}
}
