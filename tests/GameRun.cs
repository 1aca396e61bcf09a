using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Runs the start (player.dll) as a user does, in a process of its own (the game keeps static
/// state), with typed commands on standard input; each test has its own data folder.
/// </summary>
public sealed class GameRun : IDisposable
{
	public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
	public Dictionary<string, string> Env { get; } = new Dictionary<string, string>();
	string PrefsFile => Path.Combine(DataDir, "PlayerPrefs.json");
	public string Prefs => File.ReadAllText(PrefsFile);
	public static readonly string[] ToStage = { "tap Play", "wait 1", "tap PopupFirst/Play", "wait 1", "tap Stage1", "wait 3" };
	public static readonly string[] Continue = { "wait 1", "tap Continue", "wait 3" };

	public GameRun()
	{
		Directory.CreateDirectory(DataDir);
	}

	/// <summary>Runs the commands, given one by one or in lists.</summary>
	public string Run(params object[] commands)
	{
		string dll = Path.Combine(AppContext.BaseDirectory, "player.dll");
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
			WorkingDirectory = DataDir,
		};
		psi.Environment["GAME_DATA_DIR"] = DataDir;
		foreach (string name in new[] { "GAME_GOOGLE_USER", "GAME_FACEBOOK_USER", "GAME_TWITTER_USER", "GAME_FACEBOOK_FRIENDS", "GAME_HOSTS", "GAME_BACKEND_FILE" })
		{
			psi.Environment.Remove(name);
		}
		foreach (KeyValuePair<string, string> e in Env)
		{
			psi.Environment[e.Key] = e.Value;
		}
		using Process p = Process.Start(psi);
		Task<string> err = p.StandardError.ReadToEndAsync();
		Task<string> output = p.StandardOutput.ReadToEndAsync();
		foreach (string c in commands.SelectMany(c => c as IEnumerable<string> ?? new[] { (string)c }))
		{
			p.StandardInput.WriteLine(c);
		}
		p.StandardInput.Close();
		if (!p.WaitForExit(120000))
		{
			p.Kill(true);
			throw new TimeoutException("the game did not end: " + output.Result);
		}
		return output.Result + err.Result;
	}

	/// <summary>The lines of a `show` of one object, from a run's output.</summary>
	public static string Between(string output, string from, string to)
	{
		int a = output.IndexOf(from, StringComparison.Ordinal);
		Assert.True(a >= 0, "missing marker " + from + " in:\n" + output);
		int b = output.IndexOf(to, a, StringComparison.Ordinal);
		return b < 0 ? output.Substring(a) : output.Substring(a, b - a);
	}

	public static string After(string text, string part)
	{
		return text.Substring(text.IndexOf(part, StringComparison.Ordinal));
	}

	public static int Count(string text, string part)
	{
		return text.Split(part).Length - 1;
	}

	public static int[] List(JsonNode field, string name)
	{
		return field[name].AsArray().Select(n => (int)n).ToArray();
	}

	/// <summary>The object the game keeps as JSON text under key in PlayerPrefs.json, a saved field by default.</summary>
	public JsonObject Saved(string key = "Difficulty0World0Map0")
	{
		return JsonNode.Parse((string)JsonNode.Parse(Prefs)[key]).AsObject();
	}

	/// <summary>Sets prefs, and value's members in the object kept as JSON text under key, in PlayerPrefs.json (a new one
	/// when fresh). Cells (index, value pairs) fill an empty board of size cells; burning pairs set cells to -2 with their
	/// countdown in rocketFail, which stays as saved when burning is null.</summary>
	public void Save(string value = "{}", int[] cells = null, int[] burning = null, JsonObject prefs = null, string key = "Difficulty0World0Map0", int size = 42, bool fresh = false)
	{
		JsonObject all = fresh || !File.Exists(PrefsFile) ? new JsonObject() : JsonNode.Parse(Prefs).AsObject();
		JsonObject field = JsonNode.Parse((string)all[key] ?? "{}").AsObject();
		if (cells != null)
		{
			int[] board = new int[size], fire = new int[size];
			for (int i = 0; i < cells.Length; i += 2) board[cells[i]] = cells[i + 1];
			for (int i = 0; i < burning?.Length; i += 2) (board[burning[i]], fire[burning[i]]) = (-2, burning[i + 1]);
			field["cell"] = JsonSerializer.SerializeToNode(board);
			if (burning != null) field["rocketFail"] = JsonSerializer.SerializeToNode(fire);
		}
		foreach (JsonProperty p in JsonDocument.Parse(value).RootElement.EnumerateObject()) field[p.Name] = JsonNode.Parse(p.Value.GetRawText());
		all[key] = field.ToJsonString();
		foreach (KeyValuePair<string, JsonNode> p in prefs ?? new JsonObject()) all[p.Key] = p.Value.DeepClone();
		File.WriteAllText(PrefsFile, all.ToJsonString());
	}

	public void Dispose()
	{
		try
		{
			Directory.Delete(DataDir, true);
		}
		catch (IOException)
		{
		}
	}
}
