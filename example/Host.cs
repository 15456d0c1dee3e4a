/*
 * Drives the engine stub as a scripted player: Start registers builders for build indexes 0 to 4,
 * resets the engine and queues scene 0. It then steps three frames: the load finishes at the end
 * of the first, and Start and Update run in the next ones. Run turns one command line into a
 * direct handler call or into Input state, then steps frames so scripts see the effect. Objects
 * are named by the slash paths that PathOf writes and Find reads. The hover and press targets are
 * the only state kept between commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AirportTycoon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The example host: does the engine's part around the scripts. It registers the scenes, loads
/// scene 0, steps the frame loop and turns typed commands into the player's input.
/// </summary>
public static class Host
{
	/// <summary>
	/// Length of each simulated frame, giving 20 frames per simulated second; Wait and pinch turn
	/// seconds into frame counts with it.
	/// </summary>
	public const float FrameTime = 0.05f;
	/// <summary>
	/// hovered is the topmost raycast Image found by the last pointer move, and exit/enter events
	/// are worked out against it; pressed is the object from the last press, which alone gets the
	/// pointer-up on release.
	/// </summary>
	static GameObject hovered, pressed;

	/// <summary>A fresh start: the scenes registered, prefs read from the file, the menu loaded.</summary>
	public static void Start(string prefsPath = null)
	{
		if (prefsPath != null)
			PlayerPrefs.path = prefsPath;
		Engine.RegisterScene(0, "Menu", MenuScene.Build);
		Engine.RegisterScene(1, "Game", GameScene.Build);
		Engine.RegisterScene(2, "Day", () => MenuScene.Backdrop("Day", TimeOfDay.morning, TimeOfDay.day));
		Engine.RegisterScene(3, "Night", () => MenuScene.Backdrop("Night", TimeOfDay.night));
		Engine.RegisterScene(4, "Evening", () => MenuScene.Backdrop("Evening", TimeOfDay.evening));
		Engine.Reset();
		// Engine.Reset has destroyed the objects these fields point at, so they are cleared;
		// otherwise the first MoveMouse would send exit events to dead objects.
		hovered = pressed = null;
		SceneManager.LoadSceneAsync(0);
		Frames(3);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step(FrameTime);
	}

	/// <summary>
	/// The 0.001 absorbs float error in the division: "wait 1" gives 1/0.05 ≈ 20.000001, which
	/// would round up to 21 frames without it but gives 20 with it. "wait 0.01" still steps 1
	/// frame, and "wait 0" steps none.
	/// </summary>
	public static void Wait(float seconds) => Frames(Mathf.CeilToInt(seconds / FrameTime - 0.001f));

	/// <summary>Runs one typed command and returns what it printed.</summary>
	public static string Do(string line)
	{
		var output = new StringWriter();
		Run(line, output);
		return output.ToString();
	}

	public static bool Run(string line, TextWriter output)
	{
		// Extra words past the ones a command reads are ignored.
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing but still return true, so a piped
		// script keeps going.
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		string arg = words.Length > 1 ? words[1] : "";
		// Invariant culture makes "0.5" parse the same on any machine. A missing or bad number
		// throws, and the catch below logs it.
		float Num(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
		try
		{
			switch (words[0])
			{
				case "wait": Wait(Num(1)); break;
				// Invokes onClick directly rather than simulating the pointer, but refuses as the
				// UI would when the button is missing, hidden or not interactable.
				case "click":
					var button = Find(arg)?.GetComponent<Button>();
					if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
						output.WriteLine("not clickable: " + arg);
					else
						button.onClick.Invoke();
					// One frame is stepped even on refusal, so every click costs the same time.
					Frames(1);
					break;
				case "press":
					var target = Find(arg);
					if (target == null) { output.WriteLine("not found: " + arg); break; }
					// Pointer goes to the object's centre first, so enter/exit events fire before
					// the pointer-down, as with a real press.
					MoveMouse(target.transform.position.x, target.transform.position.y);
					pressed = target;
					Send(target, t => t.OnPointerDown(Pointer()));
					Frames(1);
					break;
				case "mouse": MoveMouse(Num(1), Num(2)); Frames(1); break;
				case "release":
					if (pressed != null)
						Send(pressed, t => t.OnPointerUp(Pointer()));
					pressed = null;
					// Set even when nothing was pressed, so scripts that poll Input still see a
					// release.
					Input.mouseButtonUp = true;
					Frames(1);
					break;
				case "tap":
					var obj = Find(arg);
					if (obj == null) { output.WriteLine("not found: " + arg); break; }
					// Goes through SendMessage rather than the EventSystem. After that, the Button
					// on the first active SceneMouse object, if there is one, is clicked too.
					obj.SendMessage("OnMouseDown");
					UnityEngine.Object.FindObjectOfType<SceneMouse>()?.GetComponent<Button>().onClick.Invoke();
					Frames(1);
					break;
				case "key":
					// The key name matches case-insensitively. The key is held for the given
					// seconds of frames and released after them.
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
					Input.SetKey(key, true);
					Wait(Num(2));
					Input.SetKey(key, false);
					break;
				case "pinch":
					// Runs frames + 1 steps, so both end distances are shown. "pinch 100 300 0.5"
					// gives 10 frames and 11 steps, with d = 100, 120, …, 300, as two touches side
					// by side around (640, 360).
					int frames = Mathf.CeilToInt(Num(3) / FrameTime);
					for (int i = 0; i <= frames; i++)
					{
						float d = Mathf.Lerp(Num(1), Num(2), (float)i / frames);
						Input.touches = new[] { new Touch { position = new Vector2(640 - d / 2, 360) }, new Touch { position = new Vector2(640 + d / 2, 360) } };
						Frames(1);
					}
					// Clears the touches so later frames see no fingers down.
					Input.touches = new Touch[0];
					break;
				case "slide":
					var slider = Find(arg)?.GetComponent<Slider>();
					if (slider == null) output.WriteLine("not found: " + arg);
					else slider.value = Num(2);
					Frames(1);
					break;
				case "console":
					// Any other console argument does nothing but step a frame.
					if (arg == "addmoney") DevConsole.AddMoney(int.Parse(words[2]));
					else if (arg == "clearprefs") DevConsole.ClearPrefs();
					Frames(1);
					break;
				// Raises Adverts.OnClearPrefs whatever argument follows.
				case "ads": Adverts.ClearPrefs(); Frames(1); break;
				case "screen":
					// Lists enabled Texts on active objects in All order, that is by scene and
					// then depth-first.
					foreach (var text in Texts())
						output.WriteLine(PathOf(text.gameObject) + ": " + text.text);
					break;
				case "show":
					var shown = Find(arg);
					output.WriteLine(shown == null ? "not found: " + arg : Describe(shown));
					break;
				case "find":
					foreach (var go in All().Where(g => g.name.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0))
						output.WriteLine(PathOf(go) + (go.activeInHierarchy ? "" : " (inactive)"));
					break;
				// The false return ends the read loop in Program, so prefs are written before it
				// exits.
				case "quit": PlayerPrefs.Save(); return false;
				default: output.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e)
		{
			// As the engine does with an exception thrown by a script's handler: logged, and play goes on.
			Debug.LogException(e);
		}
		return true;
	}

	static PointerEventData Pointer() => new PointerEventData(null) { position = Input.mousePosition };

	/// <summary>Sends a pointer event to the first object up the hierarchy that has an EventTrigger.</summary>
	static void Send(GameObject go, Action<EventTrigger> send)
	{
		// Walks from the object up through its parents and hands the event only to the first
		// EventTrigger found; a trigger higher up never sees it.
		for (var t = go.transform; t != null; t = t.parent)
			foreach (var trigger in t.GetComponents<EventTrigger>())
			{
				send(trigger);
				return;
			}
	}

	/// <summary>Moves the pointer; the raycast target under it, and its parents, get enter and exit, as the event system does.</summary>
	static void MoveMouse(float x, float y)
	{
		Input.mousePosition = new Vector3(x, y, 0);
		GameObject top = null;
		// The last match in All order wins. Since All lists parents before children and earlier
		// siblings before later ones, the image drawn last, on top, becomes the target.
		foreach (var image in All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Image>()))
			if (image != null && image.enabled && image.raycastTarget && Contains((RectTransform)image.transform, x, y))
				top = image.gameObject;
		if (top == hovered)
			return;
		var before = Chain(hovered);
		var after = Chain(top);
		// Only objects that leave or join the parent chain get events; shared ancestors get
		// neither. Moving from Canvas/Sky to Canvas/StartGame sends exit to Sky and enter to
		// StartGame, and nothing to Canvas.
		foreach (var go in before.Except(after))
			foreach (var t in go.GetComponents<EventTrigger>()) t.OnPointerExit(Pointer());
		foreach (var go in after.Except(before))
			foreach (var t in go.GetComponents<EventTrigger>()) t.OnPointerEnter(Pointer());
		hovered = top;
	}

	static List<GameObject> Chain(GameObject go)
	{
		var chain = new List<GameObject>();
		// A null object gives an empty chain, so moving off everything exits the whole old chain.
		for (var t = go != null ? go.transform : null; t != null; t = t.parent)
			chain.Add(t.gameObject);
		return chain;
	}

	static bool Contains(RectTransform r, float x, float y)
	{
		var corners = new Vector3[4];
		r.GetWorldCorners(corners);
		// Corner 0 is bottom-left and corner 2 is top-right; points on the edge count as inside.
		return x >= corners[0].x && x <= corners[2].x && y >= corners[0].y && y <= corners[2].y;
	}

	/// <summary>Every object of the loaded scenes, parents before children, in scene order.</summary>
	public static IEnumerable<GameObject> All()
	{
		// Children are pushed in reverse so they pop in sibling order, which gives a depth-first
		// walk with parents before children.
		var stack = new Stack<Transform>();
		foreach (var root in Engine.Roots())
		{
			stack.Push(root.transform);
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				if (t == null) continue;
				yield return t.gameObject;
				for (int i = t.childCount - 1; i >= 0; i--)
					stack.Push(t.GetChild(i));
			}
		}
	}

	public static IEnumerable<Text> Texts() => All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Text>()).Where(t => t != null && t.enabled);

	/// <summary>A path of names from the scene root; "Name[i]" picks the i-th sibling of that name.</summary>
	public static string PathOf(GameObject go)
	{
		var parts = new List<string>();
		for (var t = go.transform; t != null; t = t.parent)
		{
			var siblings = t.parent != null ? Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild) : Engine.Roots().Select(r => r.transform);
			var same = siblings.Where(s => s.name == t.name).ToList();
			// The index is added only when a name repeats among siblings: two roots named "Obj"
			// become "Obj[0]" and "Obj[1]", while a unique name stays bare, matching what Find
			// expects.
			parts.Insert(0, same.Count > 1 ? t.name + "[" + same.IndexOf(t) + "]" : t.name);
		}
		return string.Join("/", parts);
	}

	public static GameObject Find(string path)
	{
		IEnumerable<Transform> level = Engine.Roots().Select(r => r.transform);
		Transform found = null;
		foreach (var part in path.Split('/'))
		{
			string name = part;
			// With open > 0, a name that begins with "[" is read literally. A malformed index
			// throws from int.Parse.
			int index = 0, open = part.IndexOf('[');
			if (open > 0)
			{
				name = part.Substring(0, open);
				index = int.Parse(part.Substring(open + 1, part.Length - open - 2));
			}
			// A missing name or an index past the matches gives null, and the whole lookup then
			// returns null.
			found = level.Where(t => t.name == name).ElementAtOrDefault(index);
			if (found == null)
				return null;
			level = Enumerable.Range(0, found.childCount).Select(found.GetChild).ToList();
		}
		return found?.gameObject;
	}

	public static T Get<T>(string path) where T : Component => Find(path)?.GetComponent<T>();

	static string Describe(GameObject go)
	{
		var p = go.transform.position;
		// Position printed to at most one decimal place.
		var lines = new List<string> { $"{PathOf(go)}: {(go.activeInHierarchy ? "active" : "inactive")} at ({p.x:0.#}, {p.y:0.#}, {p.z:0.#})" };
		var text = go.GetComponent<Text>();
		if (text != null) lines.Add("text: " + text.text);
		var image = go.GetComponent<Image>();
		if (image != null) lines.Add($"image: {(image.sprite != null ? image.sprite.name : "none")} colour {image.color} fill {image.fillAmount:0.##}");
		var button = go.GetComponent<Button>();
		if (button != null) lines.Add("button interactable: " + button.interactable);
		var slider = go.GetComponent<Slider>();
		if (slider != null) lines.Add("slider: " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
		return string.Join(Environment.NewLine, lines);
	}
}
