using System.Diagnostics;

/// <summary>
/// Runs the start (player.dll) as a user does, in a process of its own (the game keeps static
/// state), with typed commands on standard input; each test has its own data folder.
/// </summary>
public sealed class GameRun : IDisposable
{
	public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
	public Dictionary<string, string> Env { get; } = new Dictionary<string, string>();

	public GameRun()
	{
		Directory.CreateDirectory(DataDir);
	}

	public string Run(params string[] commands)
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
		foreach (string c in commands)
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
