// Stand-in for the BestHTTP plug-in's HTTP client: requests go through System.Net.Http, callbacks come on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using BestHTTP.Forms;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }
	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public static class HTTPManager
	{
		public static bool UseAlternateSSLDefaultValue;
		internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20) }) { Timeout = Timeout.InfiniteTimeSpan };
	}

	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public string Message { get; internal set; }
		public byte[] Data { get; internal set; }
		public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		public bool IsSuccess => StatusCode >= 200 && StatusCode < 300 || StatusCode == 304;
		public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
		public string GetFirstHeaderValue(string name) => Headers.TryGetValue(name, out var v) && v.Count > 0 ? v[0] : null;
	}

	public class HTTPRequest
	{
		public Uri Uri { get; }
		public HTTPMethods MethodType;
		public OnRequestFinishedDelegate Callback;
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }
		public HTTPResponse Response { get; private set; }
		/// <summary>
		/// The flag is stored but never read: every request here goes through the one shared
		/// HttpClient. In BestHTTP this flag switches the request to the plug-in's Bouncy Castle
		/// TLS code.
		/// </summary>
		public bool UseAlternateSSL = HTTPManager.UseAlternateSSLDefaultValue;
		public TimeSpan Timeout = TimeSpan.FromSeconds(60);
		public byte[] RawData;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		HTTPUrlEncodedForm form;
		CancellationTokenSource cts;
		bool aborted;

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
		public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback) { Uri = uri; MethodType = method; Callback = callback; }

		public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));
		public void AddField(string name, string value) => (form ??= new HTTPUrlEncodedForm()).AddField(name, value);
		public HTTPFormBase SelectFormImplementation() => form;
		public void Abort() { aborted = true; cts?.Cancel(); }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			Run();
			return this;
		}

		async void Run()
		{
			var post = PlayerLoop.Poster();
			var uri = HostRedirect.Rewrite(Uri, out string orig);
			using var msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), uri);
			byte[] body = RawData ?? form?.GetData();
			if (body != null) msg.Content = new ByteArrayContent(body);
			if (form != null && RawData == null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			foreach (var h in headers)
				if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
			if (orig != null) msg.Headers.TryAddWithoutValidation(HostRedirect.Header, orig);
			HTTPResponse resp = null;
			Exception ex = null;
			var state = HTTPRequestStates.Finished;
			cts = new CancellationTokenSource(Timeout);
			try
			{
				using var r = await HTTPManager.Client.SendAsync(msg, cts.Token);
				resp = new HTTPResponse { StatusCode = (int)r.StatusCode, Message = r.ReasonPhrase, Data = await r.Content.ReadAsByteArrayAsync(cts.Token) };
				foreach (var h in r.Headers) resp.Headers[h.Key] = new List<string>(h.Value);
				foreach (var h in r.Content.Headers) resp.Headers[h.Key] = new List<string>(h.Value);
			}
			catch (Exception e)
			{
				ex = e;
				state = aborted ? HTTPRequestStates.Aborted : cts.IsCancellationRequested ? HTTPRequestStates.TimedOut
					: e.InnerException is TimeoutException ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
			}
			post(() =>
			{
				State = state; Exception = ex; Response = resp;
				Callback?.Invoke(this, resp);
			});
		}
	}
}

namespace BestHTTP.Forms
{
	public abstract class HTTPFormBase
	{
		protected readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => Fields.Add(new KeyValuePair<string, string>(name, value));
		public abstract byte[] GetData();
	}

	public class HTTPUrlEncodedForm : HTTPFormBase
	{
		public override byte[] GetData()
		{
			var sb = new StringBuilder();
			foreach (var f in Fields) sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? ""));
			return Encoding.UTF8.GetBytes(sb.ToString());
		}
	}
}
