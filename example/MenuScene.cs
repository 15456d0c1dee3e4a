using AirportTycoon;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Scene 0, the main menu, and scenes 2 to 4, the backdrops, built in code.</summary>
public static class MenuScene
{
	public static void Build()
	{
		var canvas = Make.UI("Canvas", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
		canvas.AddComponent<Canvas>();
		var sky = Make.Image(canvas, "Sky", Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, Make.Sprite("Sky"));
		var menu = Make.Obj("MainMenu", canvas).AddComponent<MainMenu>();
		menu.sky = sky;
		menu.Day = new Color(0.5f, 0.8f, 1f);
		menu.Evening = new Color(1f, 0.6f, 0.4f);
		menu.Night = new Color(0.1f, 0.1f, 0.3f);
		Make.Button(canvas, "StartGame", Screen.width / 2f, Screen.height / 2f, menu.StartGame, 200, 60);
		menu.Loading = Make.UI("Loading", canvas, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, false);
		Make.Text(menu.Loading, "Text", Screen.width / 2f, Screen.height / 2f, "LOADING...");
		Analytics();
	}

	/// <summary>The analytics plug-in's object with the window reporter.</summary>
	public static void Analytics()
	{
		var analytics = Make.Obj("AnalyticsWizard");
		analytics.AddComponent<AnalyticsWizard>();
		analytics.AddComponent<AnalyticsWindow>();
	}

	/// <summary>A backdrop: one location shown at the given times of day.</summary>
	public static void Backdrop(string name, params TimeOfDay[] times)
	{
		var location = Make.Obj(name + "Location").AddComponent<Location>();
		location.timeOfDay = times;
		Make.Obj(name + "Scenery", location.gameObject);
	}
}
