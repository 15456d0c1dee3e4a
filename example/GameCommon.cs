/*
 * Builds what the other parts rely on: World, Canvas, a full-screen tap button, the camera rig,
 * the clock, the UIManager with its controls and help labels, sound, analytics and the debug
 * controller. BuildSave runs after every other part. It hands SceneMouse the panels that earlier
 * parts gathered in ForClose, links the shop window to the UI manager, and registers the objects
 * to save. The sceneMouse and debug fields carry objects from BuildCommon to BuildSave, so both
 * must run in the same build.
 */
using System.Collections.Generic;
using System.Reflection;
using AirportTycoon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScene
{
	static SceneMouse sceneMouse;
	static DebugAirportGameController debug;
	/// <summary>
	/// W and H are read each time they are used, so the layout follows the screen size at build
	/// time.
	/// </summary>
	static float W => Screen.width;
	static float H => Screen.height;

	/// <summary>Canvas, camera, clock, UI manager, sound, scene taps, analytics and the debug controller.</summary>
	static void BuildCommon()
	{
		World = Make.Obj("World");
		Canvas = Make.UI("Canvas", null, W / 2, H / 2, W, H);
		Canvas.AddComponent<Canvas>();

		// A screen-wide button behind every panel: taps on the scene and camera drags.
		var mouse = Make.Button(Canvas, "SceneMouse", W / 2, H / 2, null, W, H);
		// Removes the button's first child, so only its full-screen body remains. Unity destroys
		// the object at the end of the frame.
		Object.Destroy(mouse.transform.GetChild(0).gameObject);
		sceneMouse = mouse.gameObject.AddComponent<SceneMouse>();

		var rig = Make.Obj("CameraRig", World, new Vector3(0, 0, 100));
		// The camera sits 200 units above the rig, at (0, 200, 100).
		var camera = Make.Obj("MainCamera", rig, new Vector3(0, 200, 100)).AddComponent<Camera>();
		camera.gameObject.tag = "MainCamera";
		camera.orthographicSize = 110;
		var myCamera = rig.AddComponent<MyCamera>();
		myCamera.camera = camera;
		myCamera.RunwayPosition = Make.Obj("RunwayPosition", World, new Vector3(0, 0, 0)).transform;
		myCamera.TerminalPosition = Make.Obj("TerminalPosition", World, new Vector3(0, 0, 200)).transform;
		var drag = rig.AddComponent<CameraMove>();
		drag.myCamera = rig.transform;
		drag.centerPoint = Make.Obj("CameraCenter", World, new Vector3(0, 0, 100)).transform;
		drag.Radius = 650; // covers where the camera is sent: planes followed from (-500, 100, 0) on arrival to (600, 150, 0) on departure
		// Presses and releases on the scene-wide button start and stop camera dragging.
		Make.On(mouse.gameObject, EventTriggerType.PointerDown, drag.OnPointerDown);
		Make.On(mouse.gameObject, EventTriggerType.PointerUp, drag.OnPointerUp);
		var cameraButtons = Make.UI("CameraButtons", Canvas, W - 70, 200, 120, 150);
		Make.Button(cameraButtons, "Runway", W - 70, 200, myCamera.MoveToRunway);
		Make.Button(cameraButtons, "Terminal", W - 70, 150, myCamera.MoveToTerminal);

		var top = Make.UI("Top", Canvas, W / 2, H - 20, W, 40);
		var clock = Make.Obj("TimeKeeper", World).AddComponent<TimeKeeper>();
		// The clock starts at 06:00 and shows 12-hour time.
		clock.startTime = new TimeFormat { hour = 6, minute = 0, isAmericanSystem = true };
		// Two clock labels: one on the top bar, one beside the timetable at y = 300, above its
		// hour labels at 290.
		clock.timeLabels = new[] { Make.Text(top, "Clock", 80, H - 20), Make.Text(Canvas, "TimetableClock", 80, 300) };
		clock.dayMaterial = Make.Mat(Color.cyan);
		clock.nightMaterial = Make.Mat(Color.black);
		clock.dayEveningMaterial = Make.Mat(Color.yellow);
		clock.eveningNightMaterial = Make.Mat(Color.blue);
		clock.dirLight = Make.Obj("Light", World).AddComponent<Light>();
		clock.dayColor = Color.white;
		clock.eveningColor = new Color(1f, 0.6f, 0.4f);
		clock.nightColor = new Color(0.2f, 0.2f, 0.5f);
		clock.rotationDay = Make.Obj("SunDay", World).transform;
		clock.rotationEvening = Make.Obj("SunEvening", World).transform;
		clock.rotationNight = Make.Obj("SunNight", World).transform;
		// The sun is 60 degrees high by day, 10 degrees and turned 90 degrees in the evening, and
		// -30 degrees at night.
		clock.rotationDay.eulerAngles = new Vector3(60, 0, 0);
		clock.rotationEvening.eulerAngles = new Vector3(10, 90, 0);
		clock.rotationNight.eulerAngles = new Vector3(-30, 0, 0);
		clock.timeLineParent = (RectTransform)Make.UI("TimeLine", top, W / 2, H - 35, 960, 6).transform;
		// The marker starts at the left end of the 960-pixel bar, W / 2 - 480.
		clock.timeLine = (RectTransform)Make.Image(clock.timeLineParent.gameObject, "Marker", W / 2 - 480, H - 35, 4, 10).transform;
		clock.timeLine.anchorMin = clock.timeLine.anchorMax = new Vector2(0, 0.5f); // TimeKeeper places it from the bar's left end

		UI = Make.Obj("UIManager", Canvas).AddComponent<UIManager>();
		var controls = Make.UI("Controls", Canvas, 70, H / 2, 120, 400);
		// The controls stack down in 50-pixel steps from H / 2 + 150.
		Make.Button(controls, "Pause", 70, H / 2 + 150, UI.PauseOn);
		Make.Button(controls, "Play", 70, H / 2 + 100, UI.PauseOff);
		Make.Button(controls, "Speed1", 70, H / 2 + 50, () => UI.Speed(1));
		Make.Button(controls, "Speed2", 70, H / 2, () => UI.Speed(2));
		Make.Button(controls, "Speed4", 70, H / 2 - 50, () => UI.Speed(4));
		Make.Button(controls, "Help", 70, H / 2 - 100, UI.HelpOn);
		Make.Button(controls, "Restart", 70, H / 2 - 150, UI.Restart);
		Make.Button(controls, "Menu", 70, H / 2 - 200, UI.Menu);
		var help = new List<GameObject>();
		// Three help labels. BuildAirplanes finds HelpPlanes by this exact name, so renaming it
		// makes that lookup throw.
		foreach (var (name, text, x, y) in new[] { ("HelpContracts", "Pick an offer and drag it onto the timetable", W / 2, 260f), ("HelpPlanes", "Tap a plane's card to follow it", W - 200, H - 80), ("HelpShop", "Buy vehicles in the shop", W - 200, 80f) })
		{
			var label = Make.Text(Canvas, name, x, y, text, 300);
			label.gameObject.AddComponent<HelpTimer>();
			help.Add(label.gameObject);
		}
		UI.helpLabels = help.ToArray();
		// The loading screen starts inactive.
		UI.Loading = Make.UI("Loading", Canvas, W / 2, H / 2, W, H, false);
		Make.Text(UI.Loading, "Text", W / 2, H / 2, "LOADING...");

		var sound = Make.Obj("SoundManager", World).AddComponent<SoundManager>();
		sound.sceneMusicSource = Make.Obj("Music", sound.gameObject).AddComponent<AudioSource>();
		sound.soundSource = Make.Obj("Sound", sound.gameObject).AddComponent<AudioSource>();
		sound.engineSource = Make.Obj("Engine", sound.gameObject).AddComponent<AudioSource>();
		sound.sceneMusicClips = new[] { Make.Clip("Music1"), Make.Clip("Music2") };
		sound.click = Make.Clip("Click");
		sound.lose = Make.Clip("Lose");
		sound.win = Make.Clip("Win");
		sound.arriveClip = Make.Clip("Arrive");
		sound.newContract = Make.Clip("NewContract");
		sound.jetEngineClips = new[] { Make.Clip("Jet") };
		sound.propellerEngineClips = new[] { Make.Clip("Propeller") };
		var settings = Make.UI("Settings", Canvas, W / 2, H / 2 - 150, 400, 120);
		sound.MusicOn = Make.Sprite("MusicOn");
		sound.MusicOff = Make.Sprite("MusicOff");
		sound.SoundOn = Make.Sprite("SoundOn");
		sound.SoundOff = Make.Sprite("SoundOff");
		var musicButton = Make.Button(settings, "MusicButton", W / 2 - 150, H / 2 - 120, sound.MusicButtonClick, 60);
		var soundButton = Make.Button(settings, "SoundButton", W / 2 - 150, H / 2 - 180, sound.SoundButtonClick, 60);
		sound.MusicButton = musicButton.GetComponent<Image>();
		sound.SoundButton = soundButton.GetComponent<Image>();
		sound.musicSlider = Make.Slider(settings, "MusicSlider", W / 2 + 50, H / 2 - 120, sound.OnMusicVolimeChange);
		sound.soundSlider = Make.Slider(settings, "SoundSlider", W / 2 + 50, H / 2 - 180, sound.OnSoundVolimeChange);

		MenuScene.Analytics();

		debug = Make.Obj("DebugAirportGameController", World).AddComponent<DebugAirportGameController>();
		// Two frequency entries, with first spawns at 60 and 180.
		debug.frequency = new[] { new AirplaneFrequency { firstSpawn = 60, A = 120, B = 0.5f }, new AirplaneFrequency { firstSpawn = 180, A = 240, B = 0.5f } };
		// ArriveNow continues the control column, 50 pixels below Menu.
		Make.Button(controls, "ArriveNow", 70, H / 2 - 250, debug.DebugArriveNow);
	}

	/// <summary>What only the finished scene can set: the taps' panels, the shop window, and the save manager, last.</summary>
	static void BuildSave()
	{
		// ToArray copies ForClose at this point, so a panel added afterward is never given to
		// SceneMouse.
		sceneMouse.ForClose = ForClose.ToArray();
		// ShopWindow was set by BuildShop in the world part.
		UI.ShopWindow = Shop.ShopWindow;
		var save = Make.Obj("SampleSaveManager", World).AddComponent<SampleSaveManager>();
		save.saveWindow = Make.UI("SaveWindow", Canvas, W / 2, H - 80, 200, 40);
		Make.Text(save.saveWindow, "Text", W / 2, H - 80, "SAVING...");
		// Save order: debug, Contracts, the three item managers, Terminal, Tower, then the three
		// telescopic gangways in stand order.
		var objects = new List<PreservableObject> { debug, Contracts };
		objects.AddRange(ItemManagers);
		objects.Add(Terminal);
		objects.Add(Tower);
		objects.AddRange(TelescopicGangways);
		// Writes the private field through reflection. If no field named objectsToSave exists,
		// GetField returns null and this call throws.
		typeof(SampleSaveManager).GetField("objectsToSave", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(save, objects);
	}
}
