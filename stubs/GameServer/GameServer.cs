// Stand-in for the game's server (not part of this code and not rebuilt): answers the client's API
// (POST /php/<api>) and its content downloads (bundle catalog, bundles, book and help pages) on
// loopback, computing each answer from the request and a small in-memory state. Master rows (news,
// events, elections, achievements, gacha, shop, books, presents, bundle names) come from master.json. Given a
// state file (GAME_SERVER_STATE when run as a program), the state is loaded from it at the start and
// written to it after each API request, so the accounts outlive a restart as a real server's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;

public class GameServer : IDisposable
{
	public const string BookPassword = "YOUR_BOOK_DECRYPT_KEY";	// DialogBookReader の復号パスワードと同じ値

	class User
	{
		public long id;
		public string uuid, token, nickname = "";
		public int icon;
		public long registDate, lastLogin;
		public string bonusDay;
		public int streak;
		public JsonObject snapshot = new JsonObject();
		public long diaFreeConsume, diaPayConsume;
		public JsonObject helper;
		public HashSet<long> newsRead = new HashSet<long>();
		public List<JsonObject> achievements = new List<JsonObject>();
		public List<JsonObject> presents = new List<JsonObject>();
		public List<JsonObject> books = new List<JsonObject>();
		public Dictionary<long, JsonObject> cats = new Dictionary<long, JsonObject>();
		public Dictionary<long, JsonObject> items = new Dictionary<long, JsonObject>();
		public HashSet<long> acceptedVotes = new HashSet<long>();
	}

	readonly HttpListener m_Listener = new HttpListener();
	readonly JsonObject m_Master;
	readonly string m_BundleDir;
	readonly object m_Lock = new object();
	Dictionary<string, User> m_Users = new Dictionary<string, User>();
	Dictionary<string, (User user, string data)> m_TransferCodes = new Dictionary<string, (User, string)>();
	List<JsonObject> m_Votes = new List<JsonObject>();
	Dictionary<string, (User user, string productId, bool done)> m_Payloads = new Dictionary<string, (User, string, bool)>();
	readonly Random m_Random = new Random();
	long m_NextId = 1000;
	readonly string m_StateFile;

	// ファイルに保存する状態 (ユーザーは参照のまま: 引き継ぎコードや購入が同じユーザーを指す)
	class State
	{
		public Dictionary<string, User> users;
		public Dictionary<string, (User user, string data)> transferCodes;
		public List<JsonObject> votes;
		public Dictionary<string, (User user, string productId, bool done)> payloads;
		public long nextId;
	}
	static readonly JsonSerializerOptions s_StateJson = new JsonSerializerOptions { IncludeFields = true, ReferenceHandler = ReferenceHandler.Preserve };
	public int Port { get; private set; }
	public string Origin => "http://127.0.0.1:" + Port;
	public Func<long> Now = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	/// <summary>Under maintenance every API request is answered 501.</summary>
	public bool Maintenance;
	/// <summary>The newest app version released (null: the one the client runs); an older client is told to update (902).</summary>
	public string AppVersion;
	/// <summary>The data version (master's version_data); a version-checked request from older data is told to update (903).</summary>
	public int DataVersion;
	/// <summary>Registered users: id, uuid, nickname, the day of the last login bonus, the news read.</summary>
	public (long id, string uuid, string nickname, string bonusDay, long[] newsRead)[] Users() { lock (m_Lock) return m_Users.Values.Select(u => (u.id, u.uuid, u.nickname, u.bonusDay, u.newsRead.ToArray())).ToArray(); }
	/// <summary>Purchases started (purchase_start), each with whether purchase_end finished it.</summary>
	public (string productId, bool done)[] Purchases() { lock (m_Lock) return m_Payloads.Values.Select(p => (p.productId, p.done)).ToArray(); }

	/// <summary>p_StateFile: where the state is kept between starts (null: in memory only).</summary>
	public GameServer(string p_Dir = null, string p_StateFile = null)
	{
		p_Dir ??= AppContext.BaseDirectory;
		m_Master = JsonNode.Parse(File.ReadAllText(Path.Combine(p_Dir, "master.json"))).AsObject();
		m_BundleDir = Path.Combine(p_Dir, "bundles");
		DataVersion = (int)(m_Master["version_data"] ?? 1);
		m_StateFile = p_StateFile;
		if (m_StateFile == null || !File.Exists(m_StateFile)) return;
		var state = JsonSerializer.Deserialize<State>(File.ReadAllText(m_StateFile), s_StateJson);
		(m_Users, m_TransferCodes, m_Votes, m_Payloads, m_NextId) = (state.users, state.transferCodes, state.votes, state.payloads, state.nextId);
	}

	// 別のサーバーが同じファイルを読んでいても壊れたものを読まないよう、書いてから置き換える
	void Save()
	{
		if (m_StateFile == null) return;
		string tmp = m_StateFile + "." + Environment.ProcessId;
		File.WriteAllText(tmp, JsonSerializer.Serialize(new State { users = m_Users, transferCodes = m_TransferCodes, votes = m_Votes, payloads = m_Payloads, nextId = m_NextId }, s_StateJson));
		File.Move(tmp, m_StateFile, true);
	}

	/// <summary>Listens on 127.0.0.1:p_nPort (0 = a free port) and serves in the background.</summary>
	public GameServer Start(int p_nPort = 0)
	{
		if (p_nPort == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			p_nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = p_nPort;
		m_Listener.Prefixes.Add(Origin + "/");
		m_Listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
		return this;
	}

	public void Dispose()
	{
		try { m_Listener.Close(); } catch (ObjectDisposedException) { }
	}

	public static void Main(string[] args)
	{
		var server = new GameServer(null, Environment.GetEnvironmentVariable("GAME_SERVER_STATE")).Start(args.Length > 0 ? int.Parse(args[0]) : 0);
		Console.WriteLine(server.Origin);
		Thread.Sleep(Timeout.Infinite);
	}

	void Serve()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = m_Listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		byte[] body;
		int code = 200;
		string path = ctx.Request.Url.AbsolutePath;
		try
		{
			if (ctx.Request.HttpMethod == "POST" && path.StartsWith("/php/"))
			{
				string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
				lock (m_Lock)
				{
					body = Encoding.UTF8.GetBytes(Api(text));
					Save();
				}
			}
			else if (path.Contains("/p/") && path.EndsWith(".dat"))
			{
				body = Page(Path.GetFileNameWithoutExtension(path));
			}
			else if (path.Contains("/android/"))
			{
				body = Bundle(Path.GetFileNameWithoutExtension(path));
			}
			else
			{
				body = Encoding.UTF8.GetBytes(Catalog());
			}
		}
		catch (FileNotFoundException)
		{
			code = 404;
			body = new byte[0];
		}
		catch (Exception e)	// answered as a server error (on this pool thread it would end the whole process)
		{
			Console.Error.WriteLine("GameServer: " + e);
			code = 500;
			body = new byte[0];
		}
		try
		{
			ctx.Response.StatusCode = code;
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
		catch (Exception e) when (e is InvalidOperationException || e is HttpListenerException) { }	// stopped while answering (its response already aborted)
	}

	//---------------- コンテンツ ----------------

	IEnumerable<string> BundleNames()
	{
		var names = m_Master["bundles"].AsArray().Select(n => (string)n).ToList();
		if (Directory.Exists(m_BundleDir)) names.AddRange(Directory.GetDirectories(m_BundleDir).Select(Path.GetFileName));
		return names.Distinct();
	}

	string Catalog()
	{
		string stamp = (string)m_Master["bundle_updated"];
		var crc = new JsonArray();
		foreach (var name in BundleNames())
			crc.Add(new JsonObject { ["name"] = name, ["crc"] = "0", ["always"] = false, ["updated"] = stamp });
		return new JsonObject { ["version"] = "1.0.0", ["updated"] = stamp, ["crc"] = crc }.ToJsonString();
	}

	// バンドル: アセット名 → テキストの JSON (エンジンのスタンドインが読む形)
	byte[] Bundle(string p_Name)
	{
		if (!BundleNames().Contains(p_Name)) throw new FileNotFoundException(p_Name);
		var assets = new JsonObject();
		string dir = Path.Combine(m_BundleDir, p_Name);
		if (Directory.Exists(dir))
			foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				assets[Path.GetRelativePath(dir, file).Replace('\\', '/')] = File.ReadAllText(file);
		return Encoding.UTF8.GetBytes(assets.ToJsonString());
	}

	// ページ {bid}_{page}: 幅 page ピクセルの PNG を ByteEncrypt で暗号化して返す
	byte[] Page(string p_Name)
	{
		int sep = p_Name.LastIndexOf('_');
		if (sep < 0 || !int.TryParse(p_Name.Substring(sep + 1), out int page) || page < 1) throw new FileNotFoundException(p_Name);
		return ByteEncrypt.EncryptByte(Png(page, 1), BookPassword);
	}

	static byte[] Png(int w, int h)
	{
		var raw = new MemoryStream();
		for (int y = 0; y < h; y++) { raw.WriteByte(0); raw.Write(new byte[w * 3]); }
		var idat = new MemoryStream();
		using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw.ToArray());
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		var ihdr = new byte[13];
		BE(ihdr, 0, w); BE(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 2;
		Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", idat.ToArray()); Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

	static void Chunk(Stream s, string type, byte[] data)
	{
		var len = new byte[4]; BE(len, 0, data.Length); s.Write(len);
		var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
		s.Write(td);
		uint c = 0xFFFFFFFF;
		foreach (byte b in td) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
		var crc = new byte[4]; BE(crc, 0, (int)~c); s.Write(crc);
	}

	//---------------- API ----------------

	class ApiError : Exception
	{
		public int status;
		public ApiError(int p_Status, string p_Msg) : base(p_Msg) { status = p_Status; }
	}

	static readonly HashSet<string> s_NoUserActions = new HashSet<string> { "time", "common", "user_exist", "user_regist", "user_transferin" };

	string Api(string p_Text)
	{
		var header = new JsonObject { ["status"] = 200, ["restart"] = "0" };
		var results = new JsonArray();
		try
		{
			JsonObject req;
			try { req = JsonNode.Parse(p_Text).AsObject(); }
			catch (Exception) { throw new ApiError(400, "bad json"); }
			var reqHeader = req["header"] as JsonObject ?? new JsonObject();
			if (Maintenance) throw new ApiError(501, "maintenance");
			if (Long(reqHeader["version_check"]) == 1 && Long(reqHeader["version_data"]) < DataVersion) throw new ApiError(903, "data version");
			header["version_appli"] = AppVersion ?? Str(reqHeader["version_app"]);
			string uuid = Str(reqHeader["uuid"]), token = Str(reqHeader["token"]);
			m_Users.TryGetValue(uuid, out User user);
			var done = new HashSet<string>();
			foreach (var r in (req["requests"] as JsonArray) ?? new JsonArray())
			{
				string action = Str(r["action"]);
				var data = r["data"] as JsonObject ?? new JsonObject();
				if (!s_NoUserActions.Contains(action))
				{
					if (user == null) throw new ApiError(504, "no user");
					if (user.token != token) throw new ApiError(407, "auth error");
				}
				m_Current = user;
				JsonObject res = Answer(action, data, uuid);
				user = m_Current;
				if (done.Add(action)) results.Add(new JsonObject { ["action"] = action, ["data"] = res });
			}
			if (!done.Contains("common"))
				results.Add(new JsonObject { ["action"] = "common", ["data"] = Common(user) });
		}
		catch (ApiError e)
		{
			header["status"] = e.status;
			header["error_msg"] = e.Message;
			results = new JsonArray();
		}
		return new JsonObject { ["header"] = header, ["results"] = results }.ToJsonString(new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}

	static string Str(JsonNode n) => n == null ? "" : n.ToString();
	static long Long(JsonNode n) => n == null ? 0 : long.TryParse(n.ToString(), out long v) ? v : 0;
	static string Day(long t) => DateTimeOffset.FromUnixTimeSeconds(t).ToLocalTime().ToString("yyyy-MM-dd");
	static string Date(long t) => t == 0 ? "" : DateTimeOffset.FromUnixTimeSeconds(t).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
	static JsonArray Arr(IEnumerable<JsonNode> e) => new JsonArray(e.Select(n => n?.DeepClone()).ToArray());
	JsonArray MasterRows(string key) => m_Master[key]?.AsArray() ?? new JsonArray();

	JsonObject Common(User user) => new JsonObject
	{
		["version_appli"] = "", ["version_api"] = "", ["version_data"] = DataVersion,
		["last_login_date"] = Date(user?.lastLogin ?? 0), ["login_bonus"] = 0,
	};

	// マスターの日時: *_in は実時間の現在からの秒数 (Now を進めると期間が過ぎる)
	JsonObject Dated(JsonNode p_Row)
	{
		var row = p_Row.DeepClone().AsObject();
		foreach (var key in row.Select(kv => kv.Key).Where(k => k.EndsWith("_in")).ToList())
		{
			row[key.Substring(0, key.Length - 3)] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Long(row[key]);
			row.Remove(key);
		}
		return row;
	}

	User m_Current;

	JsonObject Answer(string action, JsonObject d, string uuid)
	{
		User user = m_Current;
		long now = Now();
		switch (action)
		{
		case "time": return new JsonObject { ["time"] = now };
		case "common": return Common(user);
		case "user_exist": return new JsonObject();
		case "user_regist":
			{
				string nickname = Str(d["nickname"]);
				if (nickname.Length == 0) throw new ApiError(402, "nickname");
				user = new User { id = ++m_NextId, uuid = uuid.Length > 0 && !m_Users.ContainsKey(uuid) ? uuid : Guid.NewGuid().ToString(), token = Guid.NewGuid().ToString("N"), nickname = nickname, registDate = now };
				m_Users[user.uuid] = m_Current = user;
				var reg = Identity(user);
				reg["myInfo"] = new JsonObject { ["user_uid"] = user.id, ["nickname"] = nickname };	// uid の上位 32 ビット、ヘッダーやステータスの名前
				return reg;
			}
		case "user_transferin":
			{
				if (!m_TransferCodes.Remove(Str(d["transfer_code"]), out var entry)) throw new ApiError(406, "no data");
				m_Current = user = entry.user;
				user.token = Guid.NewGuid().ToString("N");
				var res = Identity(user);
				res["export_data"] = entry.data;
				return res;
			}
		case "user_transferout":
			{
				string code;
				do code = m_Random.Next(100000000, 999999999).ToString(); while (m_TransferCodes.ContainsKey(code));
				m_TransferCodes[code] = (user, Str(d["export_data"]));
				return new JsonObject { ["transfer_code"] = code };
			}
		case "user_info":
			{
				var s = user.snapshot;
				return new JsonObject
				{
					["user_id"] = user.id, ["nickname"] = user.nickname, ["level"] = Long(s["level"]), ["exp"] = Long(s["exp"]), ["icon_id"] = user.icon,
					["dia_pay"] = Long(s["dia_pay"]), ["dia_free"] = Long(s["dia_free"]), ["coin_num"] = Long(s["coin_free"]) + Long(s["coin_pay"]),
					["gacha_n_num"] = Long(s["gacha_n_num"]), ["gacha_r_num"] = Long(s["gacha_r_num"]), ["gacha_s_num"] = Long(s["gacha_s_num"]),
					["vote_n_num"] = Long(s["vote_n_num"]), ["dogaga_n_num"] = Long(s["dogaga_n_num"]), ["testNum"] = new JsonArray(),
				};
			}
		case "user_login":
			{
				var res = new JsonObject { ["last_login_date"] = Date(user.lastLogin), ["now"] = now, ["diff"] = user.lastLogin == 0 ? 0 : (int)((now - user.lastLogin) / 86400) };
				user.lastLogin = now;
				return res;
			}
		case "user_modify":
			if (d.ContainsKey("helper_cat")) user.helper = (JsonObject)d.DeepClone();
			else if (d.ContainsKey("dia_pay"))
			{
				user.snapshot = (JsonObject)d.DeepClone();
				user.diaFreeConsume += Long(d["dia_free_consume"]);
				user.diaPayConsume += Long(d["dia_pay_consume"]);
			}
			if (d.ContainsKey("nickname")) user.nickname = Str(d["nickname"]);
			if (d.ContainsKey("icon_id")) user.icon = (int)Long(d["icon_id"]);
			return new JsonObject { ["nickname"] = user.nickname, ["icon_id"] = user.icon };
		case "login_bonus_check":
			return new JsonObject { ["last_login_date"] = Date(user.lastLogin), ["login_bonus"] = user.bonusDay == Day(now) ? 0 : user.streak % 3 + 1 };
		case "login_bonus_apply":
			if (user.bonusDay == Day(now)) throw new ApiError(409, "already applied");
			user.streak = user.bonusDay == Day(now - 86400) ? user.streak + 1 : 0;
			user.bonusDay = Day(now);
			return new JsonObject();
		case "news_get": return new JsonObject { ["news"] = Arr(MasterRows("news").Select(Dated)) };
		case "news_user_read":
			user.newsRead.Add(Long(d["news_uid"]));
			return new JsonObject { ["uid"] = Long(d["news_uid"]) };
		case "event_get":	// 開催中のものだけ (クライアントは開始日時を見ない)
			return new JsonObject { ["events"] = Arr(MasterRows("events").Select(Dated).Where(e => Long(e["start_date"]) <= now && now < Long(e["end_date"]))) };
		case "bar_someupdate_check":
			return new JsonObject
			{
				["is_update_present"] = Box(user).Count(),
				["is_update_achievement"] = user.achievements.Count(a => Long(a["got_date"]) == 0),
				["is_update_election"] = MasterRows("elections").Select(Dated).Count(e => Long(e["start_date"]) <= now && now < Long(e["end_date"])),
			};
		case "helper_get":
			return new JsonObject
			{
				["cats"] = Arr(m_Users.Values.Where(u => u != user && u.helper != null).Select(u => new JsonObject
				{
					["uid"] = u.id, ["charID"] = Long(u.helper["helper_cat"]), ["charRank"] = Long(u.helper["helper_cat_rank"]), ["level"] = Long(u.helper["helper_cat_level"]),
					["helperNickname"] = u.nickname, ["attachItemId"] = new JsonArray(Long(u.helper["helper_item0"]), Long(u.helper["helper_item1"]), Long(u.helper["helper_item2"])),
				}))
			};
		case "mycat_add":
			{
				long uid = ++m_NextId;
				user.cats[uid] = (JsonObject)d.DeepClone();
				return new JsonObject { ["uid"] = uid };
			}
		case "mycat_sell":
			{
				user.cats.Remove(Long(d["uid"]));
				user.snapshot["coin_free"] = Long(user.snapshot["coin_free"]) + Long(d["price"]);
				return new JsonObject { ["uid"] = Long(d["uid"]), ["coin_pay"] = Long(user.snapshot["coin_pay"]), ["coin_free"] = Long(user.snapshot["coin_free"]) };
			}
		case "myitem_add":
			{
				long uid = Long(d["uid"]);
				if (uid == 0) uid = ++m_NextId;
				user.items[uid] = (JsonObject)d.DeepClone();
				return new JsonObject { ["uid"] = uid, ["num"] = Long(d["num"]) };
			}
		case "myitem_sell":
			{
				long uid = Long(d["uid"]);
				if (!user.items.TryGetValue(uid, out var item)) throw new ApiError(413, "item not owned");
				long left = Long(item["num"]) - Long(d["num"]);
				if (left < 0) throw new ApiError(413, "item not owned");
				item["num"] = left;
				user.snapshot["coin_free"] = Long(user.snapshot["coin_free"]) + Long(d["price"]);
				return new JsonObject { ["uid"] = uid, ["num"] = left, ["coin_pay"] = Long(user.snapshot["coin_pay"]), ["coin_free"] = Long(user.snapshot["coin_free"]) };
			}
		case "election_get":
			return new JsonObject { ["elections"] = Arr(MasterRows("elections").Select(Dated).Select(e => { e["current_time"] = now; return e; })) };
		case "election_vote_get":
			{
				var votes = m_Votes.Where(v => Long(v["election_uid"]) == Long(d["election_uid"])).ToList();
				return new JsonObject { ["totalVoteNum"] = votes.Sum(v => Long(v["vote_num"])), ["votes"] = Arr(votes.Where(v => Long(v["user"]) == user.id).Select(VoteRow)) };
			}
		case "election_vote_set":
			{
				JsonObject vote = d.ContainsKey("uid") ? m_Votes.FirstOrDefault(v => Long(v["uid"]) == Long(d["uid"]) && Long(v["user"]) == user.id) : null;
				if (d.ContainsKey("uid") && vote == null) throw new ApiError(406, "no data");
				if (vote == null)
				{
					vote = new JsonObject { ["uid"] = ++m_NextId, ["user"] = user.id, ["vote_num"] = 0 };
					foreach (var key in new[] { "election_uid", "cat_id", "cat_rank", "cat_uid", "palace_index" }) vote[key] = Long(d[key]);
					m_Votes.Add(vote);
				}
				vote["vote_num"] = Long(vote["vote_num"]) + Long(d["vote_num"]);
				return new JsonObject { ["vote"] = VoteRow(vote) };
			}
		case "election_result_get":
			{
				var election = MasterRows("elections").FirstOrDefault(e => Long(e["uid"]) == Long(d["election_uid"])) ?? throw new ApiError(406, "no data");
				return new JsonObject { ["election_uid"] = Long(d["election_uid"]), ["result"] = ElectionResult(election).ToJsonString() };
			}
		case "election_cat_history_get":
			{
				var rows = new JsonArray();
				foreach (var election in MasterRows("elections").Select(Dated).Where(e => Long(e["has_result"]) != 0 && Long(e["end_date"]) <= now))
				{
					var cat = ElectionResult(election)["cat_results"].AsArray().FirstOrDefault(c => Long(c["cat_id"]) == Long(d["cat_id"]));
					if (cat != null && rows.Count < Math.Max(1, Long(d["limit"]))) rows.Add(new JsonObject { ["title"] = Str(election["title"]), ["ranking"] = Long(cat["ranking"]) });
				}
				return new JsonObject { ["histories"] = rows };
			}
		case "election_result_vote_get":	// 開票済み (終了して結果のある) 選挙への、まだ受け取っていない投票
			{
				var done = MasterRows("elections").Select(Dated).Where(e => Long(e["end_date"]) <= now && Long(e["has_result"]) != 0).Select(e => Long(e["uid"])).ToHashSet();
				return new JsonObject { ["my_vote_ranking"] = Arr(m_Votes.Where(v => Long(v["user"]) == user.id && done.Contains(Long(v["election_uid"])) && !user.acceptedVotes.Contains(Long(v["uid"]))).Select(VoteRow)) };
			}
		case "election_result_vote_accept":
			user.acceptedVotes.Add(Long(d["vote_uid"]));
			return new JsonObject { ["vote_uid"] = Long(d["vote_uid"]) };
		case "achievement_get": return new JsonObject { ["achievements"] = Arr(MasterRows("achievements")) };
		case "achievement_user_get": return new JsonObject { ["user_achievements"] = Arr(user.achievements) };
		case "achievement_user_cleared":
			{
				long auid = Long(d["achievement_uid"]);
				var master = MasterRows("achievements").FirstOrDefault(a => Long(a["uid"]) == auid) ?? throw new ApiError(406, "no data");
				var row = user.achievements.FirstOrDefault(a => Long(a["achievement_uid"]) == auid);
				if (row == null) user.achievements.Add(row = new JsonObject { ["uid"] = ++m_NextId, ["achievement_uid"] = auid, ["clear_date"] = now, ["got_date"] = 0 });
				return new JsonObject { ["uid"] = Long(row["uid"]), ["achievement_uid"] = auid, ["clear_date"] = Long(row["clear_date"]), ["title"] = Str(master["title"]) };
			}
		case "achievement_user_got":
			{
				var row = user.achievements.FirstOrDefault(a => Long(a["uid"]) == Long(d["uid"])) ?? throw new ApiError(406, "no data");
				if (Long(row["got_date"]) != 0) throw new ApiError(409, "already got");
				row["got_date"] = now;
				return new JsonObject { ["uid"] = Long(row["uid"]), ["got_date"] = now };
			}
		case "gacha_get":	// 期間内かつ今日の曜日 (wd0 = 日曜) に開くものだけ
			return new JsonObject { ["gachas"] = Arr(MasterRows("gachas").Select(Dated).Where(g => (Long(g["date_s"]) <= now) && (Long(g["date_e"]) == 0 || now < Long(g["date_e"]))
				&& Long(g["wd" + (int)DateTimeOffset.FromUnixTimeSeconds(now).ToLocalTime().DayOfWeek]) != 0)) };
		case "shop_get": return new JsonObject { ["shops"] = Arr(MasterRows("shops")) };
		case "purchase_start":
			{
				var shop = MasterRows("shops").FirstOrDefault(s => Long(s["uid"]) == Long(d["shop_uid"])) ?? throw new ApiError(406, "no data");
				string payload = Guid.NewGuid().ToString("N");
				m_Payloads[payload] = (user, Str(shop["product_id"]), false);
				return new JsonObject { ["payload"] = payload, ["product_id"] = Str(shop["product_id"]) };
			}
		case "purchase_end":
			{
				string payload = Str(d["payload"]);
				if (!m_Payloads.TryGetValue(payload, out var p) || p.user != user || p.done) throw new ApiError(409, "illegal transition");
				m_Payloads[payload] = (p.user, p.productId, true);
				return new JsonObject { ["payload"] = payload, ["transaction_id"] = Str(d["transaction_id"]) };
			}
		case "present_set":
			{
				var present = new JsonObject { ["uid"] = ++m_NextId, ["got_date"] = 0, ["date"] = now };
				foreach (var key in new[] { "title", "message", "item_type", "item_name" }) present[key] = Str(d[key]);
				present["item_num"] = Long(d["item_num"]);
				user.presents.Add(present);
				return new JsonObject { ["uid"] = Long(present["uid"]) };
			}
		case "present_get": return new JsonObject { ["presents"] = Arr(Box(user)) };
		case "present_user_got":
			{
				var present = Box(user).FirstOrDefault(p => Long(p["uid"]) == Long(d["present_uid"])) ?? throw new ApiError(406, "no data");
				if (!user.presents.Contains(present)) user.presents.Add(present);
				present["got_date"] = now;
				return new JsonObject { ["uid"] = Long(present["uid"]), ["got_date"] = now };
			}
		case "book_get": return new JsonObject { ["books"] = Arr(MasterRows("books")) };
		case "book_user_get": return new JsonObject { ["purchases"] = Arr(user.books.Where(b => Long(b["expire_date"]) == 0 || Long(b["expire_date"]) > now)) };
		case "book_user_purchase":
			{
				int type = (int)Long(d["purchase_type"]);
				if (!MasterRows("books").Any(b => Long(b["uid"]) == Long(d["book_uid"]))) throw new ApiError(406, "no data");
				var purchase = new JsonObject
				{
					["uid"] = ++m_NextId, ["user_uid"] = user.id, ["book_uid"] = Long(d["book_uid"]), ["purchase_type"] = type,
					["purchase_date"] = now, ["expire_date"] = type == 1 ? now + 86400 : 0,
				};
				user.books.Add(purchase);
				return new JsonObject { ["purchase"] = purchase.DeepClone() };
			}
		}
		throw new ApiError(900, "illegal action: " + action);
	}

	// 受け取っていないプレゼント: マスターのもの (受け取るとそのユーザーの行になる) と、そのユーザーに贈られたもの
	IEnumerable<JsonObject> Box(User user) => MasterRows("presents").Where(m => !user.presents.Any(p => Long(p["uid"]) == Long(m["uid"])))
		.Select(m => m.DeepClone().AsObject()).Concat(user.presents).Where(p => Long(p["got_date"]) == 0);

	static JsonObject Identity(User user) => new JsonObject { ["user_id"] = user.id, ["uuid"] = user.uuid, ["token"] = user.token, ["nickname"] = user.nickname, ["regist_date"] = user.registDate };

	static JsonNode VoteRow(JsonObject v)
	{
		var row = (JsonObject)v.DeepClone();
		row.Remove("user");
		return row;
	}

	// 全ユーザーの投票を猫ごとに集計した順位 (推しメンは猫ごとの投票者順)
	JsonObject ElectionResult(JsonNode election)
	{
		var cats = new JsonArray();
		int rank = 0;
		foreach (var cat in m_Votes.Where(v => Long(v["election_uid"]) == Long(election["uid"])).GroupBy(v => Long(v["cat_id"])).OrderByDescending(g => g.Sum(v => Long(v["vote_num"]))))
		{
			int orank = 0;
			var oshimen = new JsonArray(cat.GroupBy(v => Long(v["user"])).OrderByDescending(g => g.Sum(v => Long(v["vote_num"]))).Select(g => (JsonNode)new JsonObject
			{
				["oshimen_ranking"] = ++orank, ["nickname"] = m_Users.Values.First(u => u.id == g.Key).nickname, ["vote_num"] = g.Sum(v => Long(v["vote_num"])),
			}).ToArray());
			cats.Add(new JsonObject { ["cat_id"] = cat.Key, ["ranking"] = ++rank, ["vote_num"] = cat.Sum(v => Long(v["vote_num"])), ["oshimen"] = oshimen });
		}
		return new JsonObject { ["title"] = Str(election["title"]), ["times"] = Str(election["times"]), ["cat_results"] = cats };
	}
}
