using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What a scene file would hold, written in code: small helpers that the scene builders share.
/// UI positions are screen pixels of the object's centre; 3D positions are world positions.
/// </summary>
public static class Make
{
	public static GameObject Obj(string name, GameObject parent, Vector3 position, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform);
		go.transform.position = position;
		go.SetActive(active);
		return go;
	}

	public static GameObject Obj(string name, GameObject parent = null) => Obj(name, parent, parent != null ? parent.transform.position : Vector3.zero);

	public static GameObject UI(string name, GameObject parent, float x, float y, float w, float h, bool active = true)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null)
			go.transform.SetParent(parent.transform);
		go.transform.position = new Vector3(x, y, 0);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		go.SetActive(active);
		return go;
	}

	public static Text Text(GameObject parent, string name, float x, float y, string text = "", float w = 160, float h = 30)
	{
		var t = UI(name, parent, x, y, w, h).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Image(GameObject parent, string name, float x, float y, float w, float h, Sprite sprite = null, bool raycast = false)
	{
		var image = UI(name, parent, x, y, w, h).AddComponent<Image>();
		image.sprite = sprite;
		image.raycastTarget = raycast;
		return image;
	}

	/// <summary>A button: an Image that takes the pointer, the Button, and a child Text with its label.</summary>
	public static Button Button(GameObject parent, string name, float x, float y, UnityAction onClick = null, float w = 120, float h = 40)
	{
		var image = Image(parent, name, x, y, w, h, Sprite(name), true);
		var button = image.gameObject.AddComponent<Button>();
		if (onClick != null)
			button.onClick.AddListener(onClick);
		Text(image.gameObject, "Label", x, y, name, w, h);
		return button;
	}

	public static Slider Slider(GameObject parent, string name, float x, float y, UnityAction<float> onChange = null)
	{
		var slider = UI(name, parent, x, y, 200, 20).AddComponent<Slider>();
		if (onChange != null)
			slider.onValueChanged.AddListener(onChange);
		return slider;
	}

	/// <summary>Wires a pointer event of an EventTrigger, as the inspector's event list would.</summary>
	public static void On(GameObject go, EventTriggerType type, UnityAction call)
	{
		var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
		var entry = new EventTrigger.Entry { eventID = type, callback = new UnityEvent() };
		entry.callback.AddListener(call);
		trigger.triggers.Add(entry);
	}

	public static Collider Collider(GameObject go, Vector3 size, bool trigger = false)
	{
		var c = go.AddComponent<Collider>();
		c.size = size;
		c.isTrigger = trigger;
		return c;
	}

	/// <summary>Blank art: a sprite that only has a name.</summary>
	public static Sprite Sprite(string name) => new Sprite { name = name };

	/// <summary>Blank sound: a silent clip with a name.</summary>
	public static AudioClip Clip(string name) => new AudioClip { name = name };

	public static Material Mat(Color color) => new Material { color = color };

	public static T[] Many<T>(int count, Func<int, T> make)
	{
		var items = new T[count];
		for (int i = 0; i < count; i++)
			items[i] = make(i);
		return items;
	}
}
