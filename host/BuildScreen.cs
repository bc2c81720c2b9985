// What a player sees and clicks, headless: a click on a button by its GameObject's name, and the screen as text.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		static bool Clickable(Selectable s) { return (s is Button || s is Toggle) && s.IsInteractable(); }

		/// <summary>Clicks (Build.Click) the first active, interactable button or toggle whose GameObject is named name.</summary>
		public static bool Press(string name)
		{
			var b = Object.FindObjectsOfType<Selectable>().FirstOrDefault(x => x.name == name && Clickable(x));
			if (b == null) return false;
			Click(b.gameObject);
			return true;
		}

		/// <summary>One line per active panel (the parent of texts and buttons): its texts in quotes, its clickable [buttons];
		/// then the controllables in view ("3D").</summary>
		public static string Screen()
		{
			var panels = new List<(Transform panel, List<string> items)>();
			void Add(Transform panel, string item)
			{
				var i = panels.FindIndex(p => p.panel == panel);
				if (i < 0) panels.Add((panel, new List<string> { item })); else panels[i].items.Add(item);
			}
			foreach (var o in Object.FindObjectsOfType<Component>())
				if (o is Selectable b && Clickable(b)) Add(b.transform.parent ?? b.transform, "[" + b.name + "]");
				else if (o is Text t && t.text != "" && t.GetComponentInParent<Button>() == null) Add(t.transform.parent ?? t.transform, "\"" + t.text.Replace("\n", " / ") + "\"");
			var actors = Object.FindObjectsOfType<Controllable>().Select(c => c.name + " at " + c.transform.position).ToList();
			if (actors.Count > 0) panels.Add((null, actors));
			return string.Join("\n", panels.Select(p => "  " + (p.panel ? p.panel.name : "3D") + ": " + string.Join(" ", p.items)));
		}
	}
}
