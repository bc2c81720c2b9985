// The start: Unity's part of starting the game, headless. Loads "1_title", runs frames, and for each line of standard
// input clicks the active button of that name ("type TEXT" types TEXT into the active input field, "key NAME" holds that
// KeyCode for one frame), runs 3 s of frames and prints the screen; ends with the input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static void Main()
		{
			Debug.Log((PlayerPrefs.HasKey("csd") ? "saved profile found in " : "no saved profile in ") + Application.persistentDataPath);
			Build.Game();
			SceneManager.LoadScene("1_title");
			Engine.Run(1f);
			Show();
			for (string line; (line = Console.ReadLine()) != null;)
			{
				line = line.Trim();
				Console.WriteLine("> " + line);
				var field = line.StartsWith("type ") ? UnityEngine.Object.FindObjectOfType<UnityEngine.UI.InputField>() : null;
				if (field) field.text = line.Substring(5);
				else if (line.StartsWith("key ") && Enum.TryParse(line.Substring(4), out KeyCode key)) { Input.SetKey(key, true); Engine.Step(); Input.SetKey(key, false); }
				else if (line != "" && !Build.Press(line)) Console.WriteLine("no active button named " + line);
				Engine.Run(3f);
				Show();
			}
		}

		static void Show()
		{
			Console.WriteLine("screen (" + SceneManager.GetActiveScene().name + "):\n" + Build.Screen());
		}
	}
}
