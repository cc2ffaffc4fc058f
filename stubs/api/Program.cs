// Replacement for the golf federation's web service (hosts api-rest., espacelicencie. and www. of the app's
// Util/UrlHelper.cs), for this machine: start it with
//   dotnet run --project stubs/api -- --urls http://localhost:5080
// and point the app at it with SOLLAZA_SERVER=http://localhost:5080/.
// State is kept in memory, seeded from data.json. In that file, strings starting with "~/" are addresses on
// this server, "today+N" / "today-N" are dates (dd/MM/yyyy) counted from the day of the request, and
// "{key}" takes the member's own value of key. Headers are checked as the app builds them (HeaderSecurity).
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using SkiaSharp;

var app = WebApplication.CreateBuilder(args).Build();
var store = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"));

app.MapPost("/www/auth", store.Auth);
app.MapGet("/api/parameters", (HttpRequest r) => store.Api(r, Access.AnonymousOrMember, m => store.Envelope(r, m, store.Data["parameters"])));
app.MapGet("/api/licensee", (HttpRequest r) => store.Api(r, Access.Member, m => store.Envelope(r, m, store.Merged(m, "licensee"))));
app.MapGet("/api/licensee/histo-index", (HttpRequest r) => store.Api(r, Access.Member, m => store.Json(r, m, m["histo"])));
app.MapGet("/api/myspace", (HttpRequest r) => store.Api(r, Access.Member, m => store.Envelope(r, m, store.MySpace(m))));
foreach (var list in new[] { "competitions", "teetimes", "results", "favoritecourses", "friendlygames" })
	app.MapGet("/api/" + list, (HttpRequest r) => store.Api(r, Access.Member, m => store.Envelope(r, m, m[list].AsArray().ToArray())));
foreach (var list in new[] { "histoindex", "histolevel" })
	app.MapGet("/api/" + list, (HttpRequest r) => store.Api(r, Access.Member, m => store.Json(r, m, new JsonObject
	{
		["nbFound"] = m[list].AsArray().Count, ["lastUpdate"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
		["handicapSystem"] = "WHS", ["results"] = m[list].DeepClone()
	})));
app.MapGet("/api/friendlygames/{id:long}", (HttpRequest r, long id) => store.Api(r, Access.Member,
	m => store.Envelope(r, m, m["friendlygames"].AsArray().Where(g => (long)g["friendlygame_id"] == id).ToArray())));
app.MapPost("/api/friendlygames", (HttpRequest r) => store.ApiWithBody(r, store.PostFriendlyGame));
app.MapDelete("/api/friendlygames/{id:long}", (HttpRequest r, long id) => store.Api(r, Access.Member, m => store.Remove(m, "friendlygames", "friendlygame_id", id)));
app.MapPost("/api/favoritecourses", (HttpRequest r) => store.ApiWithBody(r, store.PostFavorite));
app.MapDelete("/api/favoritecourses/{id:long}", (HttpRequest r, long id) => store.Api(r, Access.Member, m => store.Remove(m, "favoritecourses", "favoritecourse_id", id)));
app.MapGet("/api/golfs", store.Golfs);
app.MapGet("/api/courses/{clubId}", (HttpRequest r, string clubId) => store.Api(r, Access.AnyPassword, m => store.Envelope(r, m, store.Courses(clubId))));
app.MapGet("/api/news", store.News);
app.MapGet("/ffgolfcontent/displaynewsrss/{feed}", store.MemberNews);
app.MapGet("/img/{name}", (int? w, int? h) => Results.Bytes(Store.BlankPng(w ?? 400, h ?? 300), "image/png"));

app.Run();

enum Access { Member, AnonymousOrMember, AnyPassword }

class Store
{
	public readonly JsonObject Data;
	readonly object gate = new();

	public Store(string path) => Data = JsonNode.Parse(File.ReadAllText(path)).AsObject();

	JsonArray Members => Data["members"].AsArray();
	string Key(string name) => (string)Data["keys"][name];
	JsonObject Member(string licence) => Members.FirstOrDefault(m => (string)m["licence"] == licence)?.AsObject();
	static string Today => DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
	static string Inv(double d) => d.ToString("0.0", CultureInfo.InvariantCulture);

	// ---- headers (Util/HeaderSecurity.cs): md5hex(password + passphrase + UTC yyyyMMddHH), this hour or the last

	static string Md5Hex(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

	static bool Signed(string security, string pwd, string passphrase)
	{
		var now = DateTime.UtcNow;
		return !string.IsNullOrEmpty(security) && new[] { now, now.AddHours(-1) }
			.Any(t => security == Md5Hex(pwd + passphrase + t.ToString("yyyyMMddHH", CultureInfo.InvariantCulture)));
	}

	/// <summary>Checks ff-pkey and ff-security for the member named by ff-license, then answers under the lock.</summary>
	public IResult Api(HttpRequest r, Access access, Func<JsonObject, IResult> answer)
	{
		if (r.Headers["ff-pkey"] != Key("pkey")) return Results.StatusCode(403);
		string licence = r.Headers["ff-license"], security = r.Headers["ff-security"], pass = Key("api_passphrase");
		lock (gate)
		{
			JsonObject member = string.IsNullOrEmpty(licence) ? null : Member(licence);
			bool ok = member != null ? Signed(security, (string)member["password"], pass)
				: string.IsNullOrEmpty(licence) && access != Access.Member && (Signed(security, "", pass)
					|| access == Access.AnyPassword && Members.Any(m => Signed(security, (string)m["password"], pass)));
			return ok ? answer(member) : Results.StatusCode(401);
		}
	}

	/// <summary>A POST whose body is JSON sent as a form (the app's StringContent): read raw.</summary>
	public async Task<IResult> ApiWithBody(HttpRequest r, Func<HttpRequest, JsonObject, JsonObject, IResult> answer)
	{
		JsonObject body;
		try { body = JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync())?.AsObject(); }
		catch (Exception) { body = null; }
		return body == null ? Results.BadRequest() : Api(r, Access.Member, m => answer(r, m, body));
	}

	// ---- output: "~/" addresses, relative dates and {member} values resolved

	static readonly Regex RelativeDate = new(@"^today([+-]\d+)?$");

	string Resolve(string s, HttpRequest r, JsonObject member)
	{
		var d = RelativeDate.Match(s);
		if (d.Success) return DateTime.Today.AddDays(d.Groups[1].Success ? int.Parse(d.Groups[1].Value) : 0).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		if (r != null && s.StartsWith("~/")) s = $"{r.Scheme}://{r.Host}/{s[2..]}";
		return member == null ? s : Regex.Replace(s, @"\{(\w+)\}", k => (string)member[k.Groups[1].Value] ?? k.Value);
	}

	JsonNode Out(JsonNode n, HttpRequest r, JsonObject member) => n switch
	{
		JsonObject o => new JsonObject(o.Select(p => KeyValuePair.Create(p.Key, Out(p.Value, r, member)))),
		JsonArray a => new JsonArray(a.Select(x => Out(x, r, member)).ToArray()),
		JsonValue v when v.TryGetValue(out string s) => JsonValue.Create(Resolve(s, r, member)),
		_ => n?.DeepClone()
	};

	static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public IResult Json(HttpRequest r, JsonObject member, JsonNode body) => Results.Content(Out(body, r, member).ToJsonString(Plain), "application/json");

	public IResult Envelope(HttpRequest r, JsonObject member, params JsonNode[] results) => Json(r, member, new JsonObject
	{
		["nbFound"] = results.Length, ["lastUpdate"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["results"] = new JsonArray(results.Select(x => x.DeepClone()).ToArray())
	});

	/// <summary>The shared template of a member's record (licensee, myspace) with the member's own values over it.</summary>
	public JsonObject Merged(JsonObject m, string part)
	{
		var o = Data["templates"][part].DeepClone().AsObject();
		foreach (var p in m[part].AsObject()) o[p.Key] = p.Value?.DeepClone();
		return o;
	}

	DateTime Date(JsonObject m, string part, string field) =>
		DateTime.ParseExact(Resolve((string)Merged(m, part)[field], null, null), "dd/MM/yyyy", CultureInfo.InvariantCulture);

	/// <summary>A member's value of the member space (ehcp, level), as a number.</summary>
	double Space(JsonObject m, string field) => double.Parse(Resolve((string)Merged(m, "myspace")[field], null, m), CultureInfo.InvariantCulture);

	// ---- sign-in (Connection.SignIn.cs): a LoggedUser on every status

	public async Task<IResult> Auth(HttpRequest r)
	{
		var form = r.HasFormContentType ? await r.ReadFormAsync() : null;
		string login = form?["login"], pwd = form?["pwd"], security = form?["security"];
		lock (gate)
		{
			var m = Member(login);
			IResult Reply(int status, int errno, string msg) => Results.Json(new
			{
				errno, errmsg = msg, sess_id = errno == 0 ? Guid.NewGuid().ToString("N") : null,
				sollaza_license_number = errno == 0 ? login : null,
				lastname = errno == 0 ? (string)m["lastname"] : null, firstname = errno == 0 ? (string)m["firstname"] : null,
				lastidxoff = errno == 0 ? (float)Space(m, "ehcp") : 0f,
				picture = errno == 0 ? Resolve((string)Merged(m, "myspace")["photo_url"], r, m) : null
			}, statusCode: status);

			if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(pwd) || !Signed(security, pwd, Key("connection_passphrase")))
				return Reply(400, -1, "bad request");
			if (m == null) return Reply(404, -3, "unknown licence");
			if ((string)m["password"] != pwd) return Reply(401, -4, "bad password");
			if ((bool?)m["denied"] == true) return Reply(412, -2, "access denied");
			if ((int)Merged(m, "licensee")["license_status"] != 1 && Date(m, "licensee", "service_end_date") < DateTime.Today)
				return Reply(403, -5, "licence expired");
			return Reply(200, 0, "");
		}
	}

	// ---- member space: ranks computed within each population of the member (by index, lowest first)

	public JsonObject MySpace(JsonObject m)
	{
		var space = Merged(m, "myspace");
		double ehcp = Space(m, "ehcp");
		foreach (var p in Data["labels"].AsObject())
		{
			string population = p.Key == "national" ? "all" : (string)m["populations"]?[p.Key];
			var peers = Members.Where(x => p.Key == "national" || !string.IsNullOrEmpty(population) && (string)x["populations"]?[p.Key] == population).ToList();
			space[p.Key + "_rank"] = new JsonObject
			{
				["label"] = (string)p.Value,
				["rank"] = string.IsNullOrEmpty(population) ? "0" : (1 + peers.Count(x => Space(x.AsObject(), "ehcp") < ehcp)).ToString(),
				["total"] = string.IsNullOrEmpty(population) ? "0" : peers.Count.ToString()
			};
		}
		return space;
	}

	// ---- favourites and friendly games, kept per member

	long NextId() => (long)(Data["next_id"] = (long)Data["next_id"] + 1);

	public IResult Remove(JsonObject m, string list, string idField, long id)
	{
		var item = m[list].AsArray().FirstOrDefault(x => (long)x[idField] == id);
		if (item == null) return Results.NotFound();
		m[list].AsArray().Remove(item);
		return Results.Json(new { result = "ok" });
	}

	(JsonObject golf, JsonObject course) Find(string clubId, string courseId)
	{
		var golf = Data["golfs"].AsArray().FirstOrDefault(g => (string)g["club_id"] == clubId)?.AsObject();
		return (golf, golf?["courses"].AsArray().FirstOrDefault(c => (string)c["course_id"] == courseId)?.AsObject());
	}

	public IResult PostFavorite(HttpRequest r, JsonObject m, JsonObject body)
	{
		var (golf, course) = Find((string)body["club_id"], (string)body["course_id"]);
		if (course == null) return Results.BadRequest();
		long id = NextId();
		m["favoritecourses"].AsArray().Add(new JsonObject
		{
			["favoritecourse_id"] = id, ["club_id"] = (string)golf["club_id"], ["club_name"] = (string)golf["club_name"],
			["club_shortname"] = (string)golf["club_shortname"], ["course_id"] = (string)course["course_id"],
			["course_name"] = (string)course["course_name"], ["course_type"] = (string)course["course_type"], ["record_date"] = Today
		});
		return Results.Json(new { favoritecourse_id = id.ToString() }, statusCode: 202);
	}

	/// <summary>
	/// Stores the card and answers the member's new index (ehcp_type 0) or level (2): the mean of the best 8 of
	/// the last 20 score differentials, a differential being 113 / slope x (gross - SSS), doubled on 9 holes.
	/// </summary>
	public IResult PostFriendlyGame(HttpRequest r, JsonObject m, JsonObject body)
	{
		var (golf, course) = Find((string)body["club_id"], (string)body["course_id"]);
		double slope = (double)body["slope"], sss = (double)body["sss"];
		if (course == null || slope <= 0) return Results.BadRequest();
		int holes = (int)body["game_holes"], type = (int)body["ehcp_type"];
		double differential = 113 / slope * ((int)body["gross"] - sss) * (holes == 9 ? 2 : 1);
		var diffs = m[type == 2 ? "level_diffs" : "index_diffs"].AsArray();
		diffs.Add(Math.Round(differential, 1));
		while (diffs.Count > 20) diffs.RemoveAt(0);
		var best = diffs.Select(d => (double)d).OrderBy(d => d).Take(8).ToList();
		double value = Math.Clamp(Math.Round(best.Average(), 1), -10, 54);

		string field = type == 2 ? "level" : "ehcp";
		var space = m["myspace"].AsObject();
		string old = Inv(Space(m, field));
		m[field] = Inv(value);
		if (type != 2) { space["ehcp_date"] = Today; m["licensee"]["ehcp_date"] = Today; }
		m["histo"][type == 2 ? "level" : "ehcp"].AsArray().Insert(0, new JsonObject { ["date"] = Today, [field] = Inv(value) });

		long id = NextId();
		var game = new JsonObject
		{
			["friendlygame_id"] = id, ["game_date"] = (string)body["game_date"], ["game_hour"] = (string)body["game_hour"],
			["club_id"] = (string)golf["club_id"], ["club_name"] = (string)golf["club_name"], ["club_shortname"] = (string)golf["club_shortname"],
			["course_id"] = (string)course["course_id"], ["course_name"] = (string)course["course_name"],
			["course_holes"] = course["pars"].AsArray().Count.ToString(), ["tee_number"] = (string)body["tee_number"],
			["game_formula"] = (string)body["game_formula_code"], ["game_holes"] = holes.ToString(), ["hole_played"] = (string)body["hole_played"],
			["ehcp_type"] = type.ToString(), ["ehcp"] = Inv(value), ["ehcp_old"] = old,
			["gross"] = (int)body["gross"], ["net"] = (int)body["net"], ["opt_putt"] = (int)body["opt_putt"]
		};
		for (int i = 1; i <= 18; i++) game["t" + i] = body["t" + i]?.DeepClone();
		m["friendlygames"].AsArray().Insert(0, game);
		return Results.Json(new { result = "ok", ehcp = value, friendlygame_id = id });
	}

	// ---- golfs and courses: courses are stored as pars, handicaps and tees; the rest is computed

	public IResult Golfs(HttpRequest r, int? offset, int? limit)
	{
		if (r.Headers["ff-pkey"] != Key("pkey")) return Results.StatusCode(403);
		var golfs = Data["golfs"].AsArray();
		int from = Math.Max(0, offset ?? 0), size = Math.Max(0, limit ?? 100);
		var page = golfs.Skip(from).Take(size).Select(g =>
		{
			var o = g.DeepClone().AsObject();
			var courses = o["courses"].AsArray().Select(c => Summary(o, c.AsObject())).ToArray();
			o["courses"] = new JsonArray(courses);
			o["nb_courses"] = courses.Length;
			o["nb_holes"] = courses.Sum(c => int.Parse((string)c["course_holes"]));
			return (JsonNode)o;
		}).ToArray();
		return Json(r, null, new JsonObject
		{
			["nbFound"] = golfs.Count, ["offset"] = from, ["limit"] = size, ["lastUpdate"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			["results"] = new JsonArray(page)
		});
	}

	static JsonObject Summary(JsonObject golf, JsonObject c) => new()
	{
		["club_id"] = (string)golf["club_id"], ["course_name"] = (string)c["course_name"], ["course_id"] = (string)c["course_id"],
		["course_holes"] = c["pars"].AsArray().Count.ToString(), ["course_par"] = c["pars"].AsArray().Sum(p => (int)p).ToString(),
		["course_type"] = (string)c["course_type"], ["architect"] = (string)c["architect"], ["course_desc_date"] = (string)c["course_date"]
	};

	public JsonNode[] Courses(string clubId)
	{
		var golf = Data["golfs"].AsArray().FirstOrDefault(g => (string)g["club_id"] == clubId)?.AsObject();
		return golf == null ? [] : golf["courses"].AsArray().Select(c => (JsonNode)Course(golf, c.AsObject())).ToArray();
	}

	static string Minutes(int m) => $"{m / 60}:{m % 60:00}";

	/// <summary>
	/// A course with its tees. A 9-hole course is played twice for 18: holes 10-18 repeat 1-9. Distances grow
	/// with each tee's factor; ratings follow the course's SSS and slope (from the reference tee, factor 1).
	/// </summary>
	JsonObject Course(JsonObject golf, JsonObject c)
	{
		var pars = c["pars"].AsArray().Select(p => (int)p).ToArray();
		var hcps = c["hcps"].AsArray().Select(p => (int)p).ToArray();
		int n = pars.Length;
		double sss = (double)c["sss"], slope = (double)c["slope"];
		var course = new JsonObject
		{
			["club_id"] = (string)golf["club_id"], ["club_name"] = (string)golf["club_name"], ["club_shortname"] = (string)golf["club_shortname"],
			["course_id"] = (string)c["course_id"], ["course_name"] = (string)c["course_name"], ["course_date"] = (string)c["course_date"],
			["course_type"] = (string)c["course_type"], ["course_off"] = false, ["course_par"] = pars.Sum(), ["course_holes"] = n,
			["plaine"] = false, ["foret"] = true, ["valonne"] = true, ["links"] = false, ["urbain"] = false, ["obs_eau"] = true,
			["allow_web"] = true, ["allow_frg"] = true, ["architect"] = (string)c["architect"], ["etl_status"] = true,
			["etl_date"] = (string)c["course_date"], ["html_status"] = true
		};
		var tees = new JsonArray();
		foreach (var tee in c["tees"].AsArray().Select(n => Data["tees"].AsArray().First(t => (int)t["tee_number"] == (int)n)))
		{
			double f = (double)tee["factor"];
			var t = new JsonObject
			{
				["course_id"] = (string)c["course_id"], ["tee_number"] = (int)tee["tee_number"], ["tee_name"] = (string)tee["tee_name"],
				["tee_shortname"] = ((string)tee["tee_name"])[..1], ["tee_color"] = (string)tee["tee_color"], ["tee_font_color"] = (string)tee["tee_font_color"]
			};
			int[] dst = new int[18], time = new int[18];
			for (int i = 0; i < 18; i++)
			{
				int par = pars[i % n];
				dst[i] = (int)Math.Round(((par == 3 ? 140 : par == 4 ? 330 : 450) + (i % n) * 7 % 40) * f);
				time[i] = par == 3 ? 10 : par == 4 ? 14 : 17;
				t["t" + (i + 1)] = new JsonObject { ["par"] = par, ["hcp"] = n == 9 ? 2 * hcps[i % n] - (i < 9 ? 1 : 0) : hcps[i], ["dst"] = dst[i], ["tps"] = Minutes(time.Take(i + 1).Sum()) };
			}
			int parOut = pars.Take(9).Sum(), parIn = n == 9 ? parOut : pars.Skip(9).Sum();
			t["par_aller"] = parOut; t["par_retour"] = parIn; t["par_total"] = n == 9 ? parOut : parOut + parIn;
			t["dst_aller"] = dst.Take(9).Sum(); t["dst_retour"] = dst.Skip(9).Sum(); t["dst_total"] = n == 9 ? dst.Take(9).Sum() : dst.Sum();
			t["tps_aller"] = Minutes(time.Take(9).Sum()); t["tps_retour"] = Minutes(time.Skip(9).Sum()); t["tps_total"] = Minutes(n == 9 ? time.Take(9).Sum() : time.Sum());
			foreach (var (who, plus, slopePlus) in new[] { ("hom", 0.0, 0.0), ("dam", 2.4, 6.0) })
			{
				double s = sss + (f - 1) * 30 + plus * n / 18, sl = slope + (f - 1) * 60 + slopePlus;
				double half = n == 9 ? s : s / 2;
				t["sss_" + who + "_aller"] = Inv(half); t["sss_" + who + "_retour"] = Inv(half); t["sss_" + who] = Inv(s);
				t["slp_" + who + "_aller"] = Inv(sl); t["slp_" + who + "_retour"] = Inv(sl); t["slp_" + who] = Inv(sl);
			}
			tees.Add(t);
		}
		course["tees_count"] = tees.Count;
		course["tees"] = tees;
		return course;
	}

	// ---- news: public articles, premium ones for a member with a valid access

	IResult NewsReply(HttpRequest r, int limit, int offset, bool video, bool premium)
	{
		var found = Data["news"].AsArray().Where(a => (video || (string)a["isVideo"] != "1") && (premium || (string)a["isPremium"] != "1")).ToList();
		return Json(r, null, new JsonObject
		{
			["page"] = limit > 0 ? offset / limit + 1 : 1, ["limit"] = limit, ["onlyVideo"] = video, ["onlyPremium"] = premium,
			["resultCount"] = found.Count, ["news"] = new JsonArray(found.Skip(offset).Take(limit).Select(a => a.DeepClone()).ToArray())
		});
	}

	public IResult News(HttpRequest r, int? limit, int? offset, int? isVideo, int? isPremium) =>
		r.Headers["ff-key"] != Key("ff_key") ? Results.StatusCode(403)
			: NewsReply(r, limit ?? 30, offset ?? 0, isVideo == 1, isPremium == 1);

	public IResult MemberNews(HttpRequest r)
	{
		if (r.Headers["ff-key"] != Key("ff_key")) return Results.StatusCode(403);
		lock (gate)
		{
			var m = Member(r.Headers["ff-license"]);
			if (m == null || !Signed(r.Headers["ff-security"], (string)m["password"], Key("api_passphrase"))) return Results.StatusCode(401);
			var licence = Merged(m, "licensee");
			bool full = Date(m, "licensee", "service_end_date") >= DateTime.Today;
			bool valid = (int)licence["sollaza_access"] == 1 ? full : (int)licence["license_status"] == 1 || full;
			return NewsReply(r, 30, 0, false, valid);
		}
	}

	// ---- images: blank placeholders of the asked size

	public static byte[] BlankPng(int w, int h)
	{
		// One grey channel keeps the file small: it arrives in one read.
		using var bitmap = new SKBitmap(new SKImageInfo(Math.Clamp(w, 1, 4000), Math.Clamp(h, 1, 4000), SKColorType.Gray8, SKAlphaType.Opaque));
		bitmap.Erase(new SKColor(0xEE, 0xEE, 0xEE));
		using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
		return data.ToArray();
	}
}
