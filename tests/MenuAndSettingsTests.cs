/*
 * Checks the main menu and the in-game controls: scene loading, the analytics menu, pause and
 * speed, the help pop-up, the console, sound settings and their saving, the camera, the ad reward
 * and the logged analytics events. MainMenu runs before StartGame, so it sees the menu as the host
 * first shows it.
 */
using System.Linq;
using AirportTycoon;
using AnalyticsPack;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 and 20 to 26: the menu, restart, pause and help, console, sound, camera, reward and analytics.</summary>
public class MenuAndSettingsTests : Play
{
	[Fact]
	public void MainMenu()
	{
		Assert.Equal(Menu.MainMenu, MonoSingleton<Analytics>.Instance.CurrentMenu);
		var scenes = Engine.LoadedScenes();
		// The menu loads scene 0 plus one of scenes 2 to 4.
		Assert.Equal(0, scenes[0]);
		Assert.Contains(scenes[1], new[] { 2, 3, 4 });
		var menu = Object.FindObjectOfType<AirportTycoon.MainMenu>();
		// The sky colour is picked by scenes[1] - 2; scene 3 gives Night.
		Assert.Equal(new[] { menu.Day, menu.Night, menu.Evening }[scenes[1] - 2], Get<Image>("Canvas/Sky").color);
		Assert.False(Shown("Canvas/Loading"));

		PlayerPrefs.SetInt("first", 1);
		// ads clearprefs wipes the prefs and goes back to scene 0.
		Do("ads clearprefs", "wait 0.2");
		Assert.False(PlayerPrefs.HasKey("first"));
		Assert.Equal(0, Engine.LoadedScenes()[0]);

		Do("click Canvas/StartGame", "wait 0.5");
		Assert.Equal(new[] { 1, 2, 3, 4 }, Engine.LoadedScenes());
	}

	[Fact]
	public void PauseSpeedAndHelp()
	{
		StartGame();
		Assert.Equal(Menu.Game, MonoSingleton<Analytics>.Instance.CurrentMenu);
		// Six seconds in, the shop help isn't shown; while paused, Help shows it without moving
		// the clock, and it is gone 3.5 seconds later.
		Do("wait 6");
		Assert.False(Shown("Canvas/HelpShop"));
		Do("click Canvas/Controls/Pause");
		string clock = TextOf("Canvas/Top/Clock");
		Do("click Canvas/Controls/Help", "wait 2");
		Assert.True(Shown("Canvas/HelpShop"));
		Assert.Equal(clock, TextOf("Canvas/Top/Clock"));
		Do("wait 3.5");
		Assert.False(Shown("Canvas/HelpShop"));
		// Play sets the time scale to 1 while the shop stays open, and Speed4 sets it to 4.
		Do("click Canvas/OpenShop", "click Canvas/Controls/Play");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(Menu.Shop, MonoSingleton<Analytics>.Instance.CurrentMenu);
		Do("click Canvas/Controls/Speed4");
		Assert.Equal(4, Time.timeScale);
	}

	[Fact]
	public void DeveloperConsole()
	{
		StartGame();
		Do("console addmoney 250");
		Assert.Equal("1250", TextOf("Canvas/Money"));
		// console clearprefs wipes the money pref and returns to scene 0.
		Do("console clearprefs", "wait 0.2");
		Assert.False(PlayerPrefs.HasKey("Money"));
		Assert.Equal(0, Engine.LoadedScenes()[0]);
	}

	[Fact]
	public void SoundSettings()
	{
		StartGame();
		var sound = Object.FindObjectOfType<SoundManager>();
		Do("click Canvas/Settings/MusicButton");
		// The music button saves MusicOff as 1 and mutes the music.
		Assert.Equal(1, PlayerPrefs.GetInt("MusicOff"));
		Assert.True(sound.sceneMusicSource.mute);
		Assert.Equal("MusicOff", Get<Image>("Canvas/Settings/MusicButton").sprite.name);
		Do("slide Canvas/Settings/MusicSlider 0.3", "slide Canvas/Settings/SoundSlider 0");
		// Moving the music slider turns the music back on, and setting the sound slider to 0 sets
		// SoundOff.
		Assert.Equal(0, PlayerPrefs.GetInt("MusicOff"));
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume"), 3);
		Assert.Equal(1, PlayerPrefs.GetInt("SoundOff"));
		Do("wait 1");
		Assert.True(sound.sceneMusicSource.isPlaying);
		sound.Click();
		// With the sound off, the click clip is still set, but it is muted.
		Assert.Equal((sound.click, true), (sound.soundSource.clip, sound.soundSource.mute));
		Do("click Canvas/Settings/MusicButton");

		Relaunch();
		StartGame();
		// The slider value and both off states come back after the relaunch.
		Assert.Equal(0.3f, Get<Slider>("Canvas/Settings/MusicSlider").value, 3);
		Assert.Equal("MusicOff", Get<Image>("Canvas/Settings/MusicButton").sprite.name);
		Assert.Equal("SoundOff", Get<Image>("Canvas/Settings/SoundButton").sprite.name);
	}

	[Fact]
	public void Camera()
	{
		StartGame();
		var camera = UnityEngine.Camera.main;
		float size = camera.orthographicSize;
		Do("key W 1");
		// W zooms in, S zooms out and a pinch zooms in, but the size stays at least 70.
		Assert.True(camera.orthographicSize < size);
		size = camera.orthographicSize;
		Do("key S 3");
		Assert.True(camera.orthographicSize > size);
		size = camera.orthographicSize;
		Do("pinch 100 400 1");
		Assert.True(camera.orthographicSize < size);
		Assert.True(camera.orthographicSize >= 70);

		var rig = Find("World/CameraRig").transform;
		Do("click Canvas/CameraButtons/Runway", "wait 1");
		// Runway centres the rig at the origin; a drag moves it, and a second, far drag leaves it
		// within 0.01 of where the first drag left it.
		Assert.Equal(Vector3.zero, rig.position);
		Do("press Canvas/SceneMouse", "mouse 1000 600", "release");
		var dragged = rig.position;
		Assert.NotEqual(Vector3.zero, dragged);
		Do("press Canvas/SceneMouse", "mouse 5000 5000", "release");
		Assert.True((dragged - rig.position).magnitude < 0.01f);

		Do("click Canvas/Planes/PlaneCard(Clone)", "click Canvas/PlaneInfo/Follow", "wait 1", "click Canvas/SceneMouse");
		// Follow puts the rig on the plane at (-500, 100, 0), and a drag moves it right from
		// there.
		Assert.Equal(new Vector3(-500, 100, 0), rig.position);
		Do("press Canvas/SceneMouse", "mouse 500 540", "release");
		Assert.True(rig.position.x > -500);
	}

	[Fact]
	public void AdReward()
	{
		StartGame();
		Do("click Canvas/OpenShop", "click Canvas/Shop/Window/Reward");
		// The shop reward adds 100 to the starting 1000.
		Assert.Equal("1100", TextOf("Canvas/Money"));
	}

	[Fact]
	public void Analytics()
	{
		StartGame();
		Do("click Canvas/OpenShop", "click Canvas/Shop/Window/Tabs/Tower", "console addmoney -1000");
		Do("click Canvas/Shop/Window/Tower/Content/Slot(Clone)/Upgrade");
		// With no money, the upgrade logs NoMoney and switches the menu; tapping the scene logs
		// TapResume and goes back to Shop.
		Assert.Contains("Analytics: NoMoney", Log.ToString());
		Assert.Equal(Menu.NoMoney, MonoSingleton<Analytics>.Instance.CurrentMenu);
		Do("click Canvas/SceneMouse", "wait 0.1");
		Assert.Contains("Analytics: TapResume", Log.ToString());
		Assert.Equal(Menu.Shop, MonoSingleton<Analytics>.Instance.CurrentMenu);
	}
}
