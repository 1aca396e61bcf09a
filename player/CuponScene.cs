using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Cupon scene as the editor lays it out: a canvas with the coupon form (code field, Apply,
/// Back) and the coin balance. GameManager, the store and the system popup come from MainMenu.
/// </summary>
static class CuponScene
{
	public static void Build()
	{
		GameObject canvas = MainMenuScene.Canvas("Canvas", "GameController");
		Kit.Image("Background", canvas, "CuponBack");
		Text balance = Kit.Text("CoinBalance", canvas, "0");
		Kit.Add<Coin>(Kit.Make("Coin", canvas), "CoinBalancetext1", balance);

		GameObject form = Kit.Make("Cupon", canvas);
		Kit.Text("Title", form, "Coupon");
		Kit.Text("Hint", form, "Sign in with Facebook or Google, enter your coupon code and tap Apply.");
		InputField input = Kit.Make("Code", form).AddComponent<InputField>();
		Cupon cupon = Kit.Add<Cupon>(form, "inputField", input, "errorSprite", Kit.Sprite("Coupon"));
		Kit.Button("Apply", form, cupon.AuthUser, "Apply");
		Kit.Button("Back", form, () => GameManager.Instance.LoadScene("MainMenu", "MainMenu"), "Back");
	}
}
