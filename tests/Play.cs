using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test plays the game from its start, through the host's scenes and commands, each from a
/// fresh start with its own prefs file; what the game logs is kept in Log.
/// </summary>
public abstract class Play : IDisposable
{
	protected readonly StringWriter Log = new StringWriter();
	readonly TextWriter console = Console.Out;
	protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	protected Play()
	{
		Console.SetOut(Log);
		Host.Start(Prefs);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		File.Delete(Prefs);
	}

	/// <summary>Runs the commands and returns what they printed.</summary>
	protected static string Do(params string[] commands) => string.Concat(commands.Select(Host.Do));

	/// <summary>Start Game from the menu, and the game scene loaded and running.</summary>
	protected static void StartGame(int seed = 1)
	{
		UnityEngine.Random.InitState(seed);
		Do("click Canvas/StartGame", "wait 1");
	}

	/// <summary>Quits, as the player closing the game, and starts the host again on the same prefs.</summary>
	protected void Relaunch()
	{
		Do("quit");
		Host.Start(Prefs);
	}

	protected static GameObject Find(string path) => Host.Find(path);
	protected static T Get<T>(string path) where T : Component => Host.Get<T>(path);
	protected static string TextOf(string path) => Get<Text>(path).text;
	/// <summary>The contract's card the player sees, in the applied list or its block on the timetable; null when it has none.</summary>
	protected static AirportTycoon.ApplyContractView Card(AirportTycoon.Contract c) => Host.All().Where(g => g.activeInHierarchy)
		.Select(g => g.GetComponent<AirportTycoon.ApplyContractView>())
		.SingleOrDefault(v => v != null && v.contract == c && v.transform.parent.GetComponent<AirportTycoon.ApplyContractView>() == null);
	protected static bool Shown(string path) => Find(path) != null && Find(path).activeInHierarchy;
}
