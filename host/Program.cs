// The start: Unity's part of starting the game, headless. Loads "1_title", runs frames, and for each line of standard
// input clicks the active button of that name, runs 3 s of frames and prints the screen; ends with the input.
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
				if ((line = line.Trim()) == "") continue;
				Console.WriteLine("> " + line);
				if (!Build.Press(line)) Console.WriteLine("no active button named " + line);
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
