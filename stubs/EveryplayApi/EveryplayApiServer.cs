// Stand-in for Everyplay's web API (api.everyplay.com), which can no longer be reached: a small
// HTTP server bound to 127.0.0.1 that answers /search and /videos/<id> from its data file
// (EveryplayApi/videos.json beside this assembly) and serves a blank thumbnail for each video.
// A host starts it and points the game's requests at its url.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class EveryplayApiServer : IDisposable
{
	private readonly HttpListener _listener = new HttpListener();
	private readonly List<JsonObject> _videos;
	private readonly Thread _thread;

	// "http://127.0.0.1:<port>", without a trailing slash.
	public readonly string url;

	public EveryplayApiServer()
	{
		string dataPath = Path.Combine(AppContext.BaseDirectory, "EveryplayApi", "videos.json");
		_videos = JsonNode.Parse(File.ReadAllText(dataPath)).AsArray().Select(v => v.AsObject()).ToList();

		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		url = "http://127.0.0.1:" + port;
		_listener.Prefixes.Add(url + "/");
		_listener.Start();
		_thread = new Thread(Serve) { IsBackground = true };
		_thread.Start();
	}

	public void Dispose()
	{
		_listener.Close();
	}

	private void Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try { context = _listener.GetContext(); }
			catch (Exception) { return; }

			try { Answer(context); }
			catch (Exception e)
			{
				// A request the server could not read gets an error; one whose client has gone, none.
				try { Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
				catch (Exception) { }
			}
		}
	}

	private void Answer(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		if (path == "/search")
		{
			JsonArray result = new JsonArray(Search(context.Request.QueryString).Select(Expand).ToArray());
			Reply(context, 200, "application/json", Encoding.UTF8.GetBytes(result.ToJsonString()));
			return;
		}
		if (path.StartsWith("/videos/"))
		{
			JsonObject video = Find(path.Substring("/videos/".Length));
			if (video != null)
			{
				Reply(context, 200, "application/json", Encoding.UTF8.GetBytes(Expand(video).ToJsonString()));
				return;
			}
		}
		if (path.StartsWith("/thumbnails/") && Find(Path.GetFileNameWithoutExtension(path)) != null)
		{
			Reply(context, 200, "image/png", new byte[0]);
			return;
		}
		Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
	}

	// filter: a JSON object of dotted field paths, each equal to a value or held to
	// {"gt"|"gte"|"lt"|"lte": value}; sort: "<path>[:asc|:desc]" (created_at:desc unless given);
	// limit (10 unless given) and offset (0 unless given).
	private IEnumerable<JsonObject> Search(System.Collections.Specialized.NameValueCollection query)
	{
		IEnumerable<JsonObject> videos = _videos;
		string filter = query["filter"];
		if (!string.IsNullOrEmpty(filter))
		{
			foreach (KeyValuePair<string, JsonNode> condition in JsonNode.Parse(filter).AsObject())
			{
				videos = videos.Where(v => Matches(Field(v, condition.Key), condition.Value)).ToList();
			}
		}

		string[] sort = (query["sort"] ?? "created_at:desc").Split(':');
		bool ascending = sort.Length > 1 && sort[1] == "asc";
		List<JsonObject> sorted = videos.ToList();
		sorted.Sort((a, b) => (ascending ? 1 : -1) * Compare(Field(a, sort[0]), Field(b, sort[0])));

		int limit = query["limit"] != null ? int.Parse(query["limit"]) : 10;
		int offset = query["offset"] != null ? int.Parse(query["offset"]) : 0;
		return sorted.Skip(offset).Take(limit);
	}

	private static bool Matches(string value, JsonNode condition)
	{
		if (!(condition is JsonObject bounds))
		{
			return value == condition.ToString();
		}
		foreach (KeyValuePair<string, JsonNode> bound in bounds)
		{
			if (value == null)
				return false;
			int c = Compare(value, bound.Value.ToString());
			bool ok = bound.Key == "gt" ? c > 0 : bound.Key == "gte" ? c >= 0 : bound.Key == "lt" ? c < 0 : bound.Key == "lte" ? c <= 0 : false;
			if (!ok)
				return false;
		}
		return true;
	}

	// Numbers compare as numbers, anything else as text; a missing value comes first.
	private static int Compare(string a, string b)
	{
		if (a == null || b == null)
			return a == null ? (b == null ? 0 : -1) : 1;
		double x, y;
		if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			return x.CompareTo(y);
		return string.CompareOrdinal(a, b);
	}

	private static string Field(JsonObject video, string path)
	{
		JsonNode node = video;
		foreach (string part in path.Split('.'))
		{
			node = node is JsonObject obj && obj.ContainsKey(part) ? obj[part] : null;
			if (node == null)
				return null;
		}
		return node.ToString();
	}

	private JsonObject Find(string id)
	{
		return _videos.FirstOrDefault(v => v["id"].ToString() == id);
	}

	// The video as the API sends it: its thumbnail address made absolute.
	private JsonObject Expand(JsonObject video)
	{
		JsonObject copy = video.DeepClone().AsObject();
		copy["preview_thumbnail"] = url + "/thumbnails/" + video["id"] + ".png";
		return copy;
	}

	private static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = contentType;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}
