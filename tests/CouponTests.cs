/*
 * Runs the coupon service as a separate dotnet process on a free loopback port, sends the game's
 * coupon host there and plays one session. That session applies a code before Google sign-in, then
 * tries valid, repeated, ad-removing, unknown and offline codes. The printed messages and coin
 * balances are read back in output order and compared with the expected sequence.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

/// <summary>Job 15: coupons redeemed at the coupon service (stubs/CouponService) give coins or remove ads.</summary>
public class CouponTests
{
	[Fact]
	public void Coupon_GivesCoinsOrRemovesAdsOnce_NeedsSignInAndNetwork()
	{
		using GameRun game = new GameRun();
		string coupons = Path.Combine(game.DataDir, "coupons.json");
		File.WriteAllText(coupons, "[{\"code\":\"ECO500\",\"redeemed_charge_amount\":500,\"redeemed_charge_special_account_id\":\"d6f2773c-c4fa-4eb4-af6b-abb51b48e729\"},"
			+ "{\"code\":\"NOADS\",\"redeemed_charge_amount\":1,\"redeemed_charge_special_account_id\":\"0f049460-6f4c-4506-965b-6c1ad6983895\"}]");
		// Port 0 lets the system choose a free port; the listener is stopped at once so the
		// service can bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string dll = Path.Combine(AppContext.BaseDirectory, "CouponService.dll");
		using Process service = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --coupons \"{coupons}\"") { RedirectStandardOutput = true });
		try
		{
			// ReadLine blocks until the service prints, so the game starts only once the service
			// reports it is listening.
			Assert.StartsWith("Coupon service listening", service.StandardOutput.ReadLine());
			game.Env["GAME_HOSTS"] = "api.incust.com=127.0.0.1:" + port;
			game.Env["GAME_GOOGLE_USER"] = "ann";
			string message = "show SystemPopup/Panel/Message";
			string output = game.Run("wait 1", "tap Coupon", "wait 1", "type Code ECO500", "tap Apply", message, "tap Back", "wait 2",
				"tap Options", "wait 1", "tap SocialPanel/Google", "wait 1", "key escape", "wait 1", "tap Coupon", "wait 1", "show CoinBalance",
				"type Code ECO500", "tap Apply", "wait 1", message, "show CoinBalance", "tap Apply", "wait 1", message,
				"type Code NOADS", "tap Apply", "wait 1", message, "type Code NOPE", "tap Apply", "wait 1", message,
				"net off", "tap Apply", message, "quit");
			Assert.Equal(new[] { "Not available. Log in to Google", "Coupon is valid. 500 eCoins added", "Coupon ECO500 has already been redeemed",
				"Coupon is valid. Ads removed", "Coupon NOPE not found", "Not available. Check your internet connection." },
				Regex.Matches(output, "^Message \"(.*)\"$", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
			// One balance is shown before ECO500 and one after it, e.g. 120 then 620.
			int[] balances = Regex.Matches(output, "^CoinBalance \"(\\d+)\"$", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			Assert.Equal(2, balances.Length);
			Assert.Equal(balances[0] + 500, balances[1]);
			// Prefs text holds some values as JSON strings, so the inner quotes of the saved ads
			// flag appear escaped.
			Assert.Contains("\\\"ads\\\":false", game.Prefs);
		}
		finally
		{
			service.Kill();
		}
	}
}
