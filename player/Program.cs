using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scenes from the game's classes and runs the engine's frame loop from
/// commands typed one a line (see README).
/// </summary>
static class Program
{
	static void Main()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		ConsoleEngine.RegisterScene("MainMenu", MainMenuScene.Build);
		ConsoleEngine.RegisterScene("GamePlay", GamePlayScene.Build);
		ConsoleEngine.RegisterScene("Cupon", CuponScene.Build);
		ConsoleEngine.LoadFirstScene("MainMenu");
		ConsoleEngine.Frame();
		string line;
		while (!ConsoleEngine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Run(line.Trim());
		}
		ConsoleEngine.Quit();
	}

	static void Run(string line)
	{
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
			case "tap":
				GameObject go = Find(arg);
				if (go != null)
				{
					ConsoleEngine.Tap(go);
				}
				break;
			case "type":
				string[] words = arg.Split(new[] { ' ' }, 2);
				GameObject field = Find(words[0]);
				if (field != null && field.GetComponent<InputField>() != null)
				{
					field.GetComponent<InputField>().text = words.Length > 1 ? words[1] : string.Empty;
				}
				break;
			case "key":
				if (arg == "escape")
				{
					ConsoleEngine.KeyDown(KeyCode.Escape);
					ConsoleEngine.Frame();
				}
				break;
			case "wait":
				float seconds;
				ConsoleEngine.Wait(float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : 1f);
				break;
			case "show":
				Show(arg);
				break;
			case "net":
				ConsoleEngine.NetworkOn = arg == "on";
				break;
			case "focus":
				ConsoleEngine.SetFocus(arg == "on");
				break;
			case "pause":
				ConsoleEngine.SetPause(arg == "on");
				break;
			case "quit":
				ConsoleEngine.QuitRequested = true;
				break;
			default:
				ConsoleEngine.Print("Unknown command: " + parts[0]);
				break;
		}
	}

	static GameObject Find(string name)
	{
		GameObject go = ConsoleEngine.Find(name);
		if (go == null)
		{
			ConsoleEngine.Print("No such object: " + name);
		}
		return go;
	}

	static void Show(string name)
	{
		StringBuilder sb = new StringBuilder();
		if (name.Length > 0)
		{
			GameObject go = Find(name);
			if (go != null)
			{
				Describe(go.transform, 0, sb);
			}
		}
		else
		{
			foreach (GameObject root in ConsoleEngine.Roots())
			{
				if (root.activeInHierarchy)
				{
					Describe(root.transform, 0, sb);
				}
			}
		}
		Console.Write(sb.ToString());
		Console.Out.Flush();
	}

	static void Describe(Transform t, int depth, StringBuilder sb)
	{
		sb.Append(' ', depth * 2).Append(t.gameObject.name);
		Text text = t.GetComponent<Text>();
		if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
		{
			sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
		}
		Image image = t.GetComponent<Image>();
		if (image != null && image.enabled && image.sprite != null)
		{
			sb.Append(" [").Append(image.sprite.name).Append(']');
		}
		Toggle toggle = t.GetComponent<Toggle>();
		if (toggle != null)
		{
			sb.Append(toggle.isOn ? " (on)" : " (off)");
		}
		Selectable sel = t.GetComponent<Selectable>();
		if (sel != null && !sel.interactable)
		{
			sb.Append(" (not interactable)");
		}
		InputField input = t.GetComponent<InputField>();
		if (input != null)
		{
			sb.Append(" <").Append(input.text).Append('>');
		}
		sb.Append('\n');
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				Describe(child, depth + 1, sb);
			}
		}
	}
}
