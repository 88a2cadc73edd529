// Stand-in for Unity's WWW and WWWForm (engine stand-in): real HTTP via HttpClient; GAME_WWW_REDIRECT keeps path and query.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
public class WWW : IDisposable {
	static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
	volatile bool done;
	byte[] data;
	string _error;
	public string url { get; private set; }

	public WWW(string url) : this(url, (WWWForm)null) {}
	public WWW(string url, WWWForm form) {
		this.url = url;
		HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
		if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
		Task.Run(() => Send(req));
	}

	static string Redirect(string url) {
		string to = Environment.GetEnvironmentVariable("GAME_WWW_REDIRECT");
		return string.IsNullOrEmpty(to) ? url : to.TrimEnd('/') + new Uri(url).PathAndQuery;
	}
	async Task Send(HttpRequestMessage req) {
		try {
			using (HttpResponseMessage res = await client.SendAsync(req)) {
				data = await res.Content.ReadAsByteArrayAsync();
				if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
		} catch (Exception e) {
			_error = e.InnerException != null ? e.InnerException.Message : e.Message;
		} finally { done = true; }
	}

	public bool isDone { get { return done; } }
	/// <summary>
	/// Jumps from 0 to 1 on completion; Unity's progress rises as the download proceeds.
	/// </summary>
	public float progress { get { return done ? 1f : 0f; } }
	public string error { get { return done ? _error : null; } }
	public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
	public string text { get { return Encoding.UTF8.GetString(bytes); } }
	public Texture2D texture {
		get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
	}
	/// <summary>
	/// Does nothing here; Unity's Dispose aborts a download still under way and frees the request.
	/// </summary>
	public void Dispose() {}
}

public class WWWForm {
	internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
	public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
	public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
}
}
