// Stand-in for the game's server (the serverless backend ServerlessManager talks to): plain, in memory; an HTTP server on 127.0.0.1 that keeps the rows the game's requests write, per URL and table, and answers its reads from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

// One path per URL of ServerlessManager (BaseUrl + "/" + the str...CtrlURL field's name without "str" and "CtrlURL", lower-case,
// e.g. /userinfomation). A request is a JSON object POSTed with its "method" (Methods.cs); the answer is JSON: a read answers an
// array of rows, or {} when no row matches; a write answers {"rows": n}. A request without "method" (the maintenance check)
// answers the URL's first row, or {}. An unknown method or a body that is not a JSON object answers 400 with an "error".
// Nothing is canned: the rows the game never writes (posts sent to a user, the hidden items in play, ...) are put by Put.
public sealed class GameServer : IDisposable
{
	static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	const string DateFormat = "yyyy-MM-dd HH:mm:ss";

	readonly int nPortAsked;
	readonly object lockRows = new object();
	readonly Dictionary<string, Dictionary<string, List<JsonObject>>> dicUrls = new Dictionary<string, Dictionary<string, List<JsonObject>>>();
	readonly Random rnd = new Random();
	HttpListener listener;

	public int Port { get; private set; }
	public string BaseUrl => "http://127.0.0.1:" + Port;
	// The clock that "GetTime" answers (the device's local time, as the game's players had the server's).
	public Func<DateTime> Clock = () => DateTime.Now;
	// One line per request, when set.
	public Action<string> Log;

	// 0: a free port, chosen at Start.
	public GameServer(int _port = 0)
	{
		nPortAsked = _port;
	}

	public void Start()
	{
		Port = nPortAsked > 0 ? nPortAsked : FreePort();
		listener = new HttpListener();
		listener.Prefixes.Add(BaseUrl + "/");
		listener.Start();
		HttpListener l = listener;
		Task.Run(() => Serve(l));
	}

	public void Dispose()
	{
		HttpListener l = listener;
		listener = null;
		if (l != null)
			l.Close();
	}

	// Adds a row that the game does not write itself (as the game's operators did): _path is the URL's path ("postoffice"),
	// _table the table (Methods.cs; "" = the URL's own), _row any object with the row's fields.
	public void Put(string _path, string _table, object _row)
	{
		JsonObject row = JsonSerializer.SerializeToNode(_row).AsObject();
		lock (lockRows)
			Table(_path, _table).Add(row);
	}

	// A copy of a table's rows.
	public List<JsonObject> Rows(string _path, string _table = "")
	{
		lock (lockRows)
			return Table(_path, _table).Select(r => r.DeepClone().AsObject()).ToList();
	}

	static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	async Task Serve(HttpListener _listener)
	{
		while (_listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = await _listener.GetContextAsync().ConfigureAwait(false); }
			catch (Exception) { return; }
			// one request at a time, in the order they arrive, as the game sends its chains
			Handle(ctx);
		}
	}

	void Handle(HttpListenerContext _ctx)
	{
		string path = _ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
		string method = "";
		int status = 200;
		string answer;
		try
		{
			if (_ctx.Request.HttpMethod != "POST")
				throw new InvalidDataException("POST a JSON object");
			string body;
			using (var reader = new StreamReader(_ctx.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			JsonObject request = JsonNode.Parse(body) as JsonObject;
			if (request == null)
				throw new InvalidDataException("the body is not a JSON object");
			method = Text(request["method"]) ?? "";
			lock (lockRows)
				answer = Answer(path, request);
		}
		catch (Exception e) when (e is InvalidDataException || e is JsonException || e is InvalidOperationException)
		{
			status = 400;
			answer = new JsonObject { ["error"] = e.Message }.ToJsonString(JsonOut);
		}
		Log?.Invoke(string.Format("/{0} {1}: {2} {3}", path, method, status, answer.Length > 200 ? answer.Substring(0, 200) + "..." : answer));
		try
		{
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			_ctx.Response.StatusCode = status;
			_ctx.Response.ContentType = "application/json; charset=utf-8";
			_ctx.Response.ContentLength64 = bytes.Length;
			_ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			_ctx.Response.Close();
		}
		catch (Exception) { }
	}

	string Answer(string _path, JsonObject _request)
	{
		string strMethod = Text(_request["method"]);
		if (strMethod == null)
		{
			List<JsonObject> own = Table(_path, "");
			return own.Count > 0 ? Out(own[0]).ToJsonString(JsonOut) : "{}";
		}
		Method m;
		if (!Methods.dicMethods.TryGetValue(strMethod, out m))
			throw new InvalidDataException("unknown method " + strMethod);

		List<JsonObject> rows = Table(_path, m.strTable);
		int n = 0;
		switch (m.eVerb)
		{
			case Verb.Time:
				return new JsonArray(Clock().ToString(DateFormat, CultureInfo.InvariantCulture)).ToJsonString(JsonOut);
			case Verb.Read:
				return Many(rows.Where(r => Named(r, _request, m.arrKeys, false)));
			case Verb.ReadOne:
				List<JsonObject> hits = rows.Where(r => Named(r, _request, m.arrKeys, false)).ToList();
				return hits.Count > 0 ? Out(hits[rnd.Next(hits.Count)]).ToJsonString(JsonOut) : "{}";
			case Verb.Others:
				return Many(rows.Where(r => !Same(r["UserID"], _request["UserID"])));
			case Verb.Rank:
				return Many(rows.Select(r => new JsonObject
				{
					["UserID"] = r["UserID"]?.DeepClone(),
					[m.strColumn] = r[m.strColumn]?.DeepClone(),
					["real_rank"] = 1 + rows.Count(o => Number(o[m.strColumn]) > Number(r[m.strColumn])),
				}).OrderBy(r => (int)r["real_rank"]));
			case Verb.Count:
				return new JsonArray(new JsonObject { ["count(*)"] = rows.Count }).ToJsonString(JsonOut);
			case Verb.Upsert:
			case Verb.Add:
			case Verb.Replace:
				if (m.eVerb == Verb.Replace)
					n += rows.RemoveAll(r => Named(r, _request, m.arrKeys, true));
				foreach (JsonObject item in Items(_request, m))
				{
					JsonObject hit = m.eVerb == Verb.Upsert ? rows.FirstOrDefault(r => SameKeys(r, item, m.arrKeys)) : null;
					if (hit == null)
						rows.Add(item);
					else
						Merge(hit, item);
					n++;
				}
				break;
			case Verb.Update:
				JsonObject change = Items(_request, m).First();
				foreach (JsonObject r in rows.Where(r => Named(r, _request, m.arrKeys, true)))
				{
					Merge(r, change);
					n++;
				}
				break;
			case Verb.Delete:
				n = rows.RemoveAll(r => Named(r, _request, m.arrKeys, true));
				break;
			case Verb.Set:
				foreach (JsonObject r in rows.Where(r => Named(r, _request, m.arrKeys, true)))
				{
					foreach (KeyValuePair<string, int> p in m.dicSet)
						r[p.Key] = p.Value;
					n++;
				}
				break;
		}
		return new JsonObject { ["rows"] = n }.ToJsonString(JsonOut);
	}

	List<JsonObject> Table(string _path, string _table)
	{
		string path = (_path ?? "").Trim('/').ToLowerInvariant();
		Dictionary<string, List<JsonObject>> tables;
		if (!dicUrls.TryGetValue(path, out tables))
			dicUrls[path] = tables = new Dictionary<string, List<JsonObject>>();
		List<JsonObject> rows;
		if (!tables.TryGetValue(_table ?? "", out rows))
			tables[_table ?? ""] = rows = new List<JsonObject>();
		return rows;
	}

	// The rows a write sends: each of the request's "Items", or the request itself; without "method", fields renamed.
	static IEnumerable<JsonObject> Items(JsonObject _request, Method _m)
	{
		JsonArray items = _request["Items"] as JsonArray;
		IEnumerable<JsonNode> nodes = items != null ? items : new JsonNode[] { _request };
		foreach (JsonNode node in nodes)
		{
			JsonObject row = node?.DeepClone() as JsonObject;
			if (row == null)
				continue;
			row.Remove("method");
			if (_m.dicRename != null)
				foreach (KeyValuePair<string, string> p in _m.dicRename)
					if (row.ContainsKey(p.Key))
					{
						JsonNode value = row[p.Key];
						row.Remove(p.Key);
						row[p.Value] = value;
					}
			yield return row;
		}
	}

	// Whether the row has the values that the request gives for the key fields (_needOne: a request that gives none names no row).
	static bool Named(JsonObject _row, JsonObject _request, string[] _keys, bool _needOne)
	{
		int given = 0;
		foreach (string key in _keys)
		{
			string field;
			JsonNode value = KeyValue(_request, key, out field);
			if (value == null)
				continue;
			given++;
			if (!Same(_row[field], value))
				return false;
		}
		return given > 0 || !_needOne;
	}

	// Whether a stored row and a sent row have the same key values (all of them given).
	static bool SameKeys(JsonObject _row, JsonObject _sent, string[] _keys)
	{
		if (_keys.Length == 0)
			return false;
		foreach (string key in _keys)
		{
			string field;
			JsonNode value = KeyValue(_sent, key, out field);
			if (value == null || !Same(_row[field], value))
				return false;
		}
		return true;
	}

	static JsonNode KeyValue(JsonObject _from, string _key, out string _field)
	{
		int eq = _key.IndexOf('=');
		_field = eq < 0 ? _key : _key.Substring(0, eq);
		JsonNode value = _from[_field];
		if (value == null && eq >= 0)
			value = _from[_key.Substring(eq + 1)];
		return value;
	}

	static void Merge(JsonObject _row, JsonObject _change)
	{
		foreach (KeyValuePair<string, JsonNode> p in _change)
			_row[p.Key] = p.Value?.DeepClone();
	}

	static string Many(IEnumerable<JsonObject> _rows)
	{
		var arr = new JsonArray();
		foreach (JsonObject r in _rows)
			arr.Add(Out(r));
		return arr.Count > 0 ? arr.ToJsonString(JsonOut) : "{}";
	}

	// A copy of a row as answered: the date columns that the game's parsers shift come shifted the other way (Methods.dicAnswerHours).
	static JsonObject Out(JsonObject _row)
	{
		JsonObject row = _row.DeepClone().AsObject();
		foreach (KeyValuePair<string, int> p in Methods.dicAnswerHours)
		{
			DateTime date;
			string text = Text(row[p.Key]);
			if (text == null || !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				continue;
			try { row[p.Key] = date.AddHours(p.Value).ToString(DateFormat, CultureInfo.InvariantCulture); }
			catch (ArgumentOutOfRangeException) { }
		}
		return row;
	}

	static string Text(JsonNode _node)
	{
		if (_node == null)
			return null;
		return _node.GetValueKind() == JsonValueKind.String ? _node.GetValue<string>() : _node.ToJsonString();
	}

	static double Number(JsonNode _node)
	{
		double d;
		return double.TryParse(Text(_node), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
	}

	// Values compared as the game sends them: numbers by value (1 and 1.0), the rest by text (1 and "1" alike).
	static bool Same(JsonNode _a, JsonNode _b)
	{
		if (_a == null || _b == null)
			return _a == null && _b == null;
		if (_a.GetValueKind() == JsonValueKind.Number && _b.GetValueKind() == JsonValueKind.Number)
			return Number(_a) == Number(_b);
		return Text(_a) == Text(_b);
	}
}
