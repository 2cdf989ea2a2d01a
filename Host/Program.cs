using System;
using System.Globalization;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Crashers.Host
{
	// The start: plays the part of the Unity player and of the phone. It loads the boot view and runs the player loop;
	// the phone's input comes as lines from standard input (README.md, "How to play"). After each line the game runs
	// on for a short while, so that its answers arrive; at the end of the input it stops.
	public static class Program
	{
		const float Pause = 0.5f;
		const string Help = "commands: tap <object>, press <object>, release <object>, swipe left|right|up|down, "
			+ "type <object> <text>, multitouch <fingers>, wait <seconds>, screen, quit";

		public static int Main(string[] args)
		{
			SceneManager.LoadScene("Boot");
			Player.Run(Pause);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (Console.IsInputRedirected) Console.WriteLine("> " + line);
				if (!Command(line)) break;
				Player.Run(Pause);
			}
			return 0;
		}

		// One line of input; false to quit.
		static bool Command(string line)
		{
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0].ToLowerInvariant())
			{
				case "tap": Phone.Tap(rest); break;
				case "press": Phone.Press(rest); break;
				case "release": Phone.Release(rest); break;
				case "swipe": Phone.Swipe(rest); break;
				case "type":
					// The object's name is the first word, or "in quotes" when it has spaces.
					int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
					if (end < 0) end = rest.Length;
					string target = rest.StartsWith("\"") ? rest.Substring(1, Math.Max(0, end - 1)) : rest.Substring(0, end);
					Phone.Type(target, end + 1 < rest.Length ? rest.Substring(end + 1).TrimStart() : "");
					break;
				case "multitouch":
					if (int.TryParse(rest, out int fingers)) Phone.MultiTouch(fingers);
					else Console.WriteLine(Help);
					break;
				case "wait":
					if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Player.Run(seconds);
					else Console.WriteLine(Help);
					break;
				case "screen": Console.Write(Phone.Screen()); break;
				case "quit": return false;
				default: Console.WriteLine(Help); break;
			}
			return true;
		}
	}
}
