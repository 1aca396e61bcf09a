/*
 * Options page. On show, each toggle is set from the stored Sound preference. Each handler writes
 * its toggle's state back through Sound.SetPreferences with false as the third argument and plays
 * a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPageOptions : UIPageBase
{
	[SerializeField] Toggle toggleMusic;
	[SerializeField] Toggle toggleSound;
	[SerializeField] Toggle toggleVibro;
	[SerializeField] Toggle toggleGQuality;

	public override void OnPageShow ()
	{
		base.OnPageShow ();
		// The toggles are synced after the base page show, on every showing.
		toggleMusic.isOn = Sound.GetMusic ();
		toggleSound.isOn = Sound.GetSound ();
		toggleVibro.isOn = Sound.GetVibro ();
		toggleGQuality.isOn = Sound.GetGQuality ();
	}

    public void ToggleMusic ()
	{
		Sound.SetPreferences (OptionsType.Music, toggleMusic.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}

	public void ToggleSound ()
	{
		Sound.SetPreferences (OptionsType.Sound, toggleSound.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}

	public void ToggleVibro ()
	{
		Sound.SetPreferences (OptionsType.Vibro, toggleVibro.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}

	public void ToggleGQuality ()
	{
		Sound.SetPreferences (OptionsType.GQuality, toggleGQuality.isOn, false);
		Sound.PlaySound ("ClickMenu");
	}
}
