// Stand-in for the Unity engine (UnityEngine.dll): WWW and WWWForm, a request handed on to System.Net.Http, done on a later frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using BestHTTP;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW : CustomYieldInstruction
	{
		/// <summary>
		/// All requests share one client with a 60-second timeout, after which error holds the
		/// exception's message; Unity's WWW has no such limit.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		volatile bool done;
		public string error { get; private set; }
		public string text { get; private set; } = "";
		public bool isDone => done;
		public override bool keepWaiting => !done;

		public WWW(string url) : this(url, null) { }
		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

		public WWW(string url, WWWForm form)
		{
			var uri = HostRedirect.Rewrite(new Uri(url), out string original);
			var msg = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (original != null) msg.Headers.TryAddWithoutValidation(HostRedirect.Header, original);
			if (form != null) msg.Content = new FormUrlEncodedContent(form.fields);
			client.SendAsync(msg).ContinueWith(t =>
			{
				try
				{
					var resp = t.Result;
					text = resp.Content.ReadAsStringAsync().Result;
					if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
				catch (Exception e) { error = (e.InnerException ?? e).Message; }
				done = true;
			});
		}
	}
}
