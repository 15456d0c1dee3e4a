using System;

/// <summary>
/// Starts the game as the engine would (scene 0, the main menu) and plays the commands read from
/// standard input, typed or piped from a file. The end of input saves the prefs, as quitting does.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start(args.Length > 0 ? args[0] : null);
		Console.WriteLine("Ready. Commands: wait S, click PATH, press PATH, mouse X Y, release, tap PATH, key K S, pinch D1 D2 S, slide PATH V, console addmoney N, console clearprefs, ads clearprefs, screen, show PATH, find NAME, quit");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			if (!Host.Run(line, Console.Out))
				return;
		}
		Host.Run("quit", Console.Out);
	}
}
