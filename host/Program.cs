// The start: Unity's part of starting the game, headless.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static void Main()
		{
			SceneManager.LoadScene("1_title");
			Engine.Run(3f);
		}
	}
}
