// Small helpers for the scene builders: objects, labels, sprites, buttons wired to a handler, and Unity's
// serialized defaults for the fields a scene leaves unset.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Build
{
	static readonly Assembly StandIns = typeof(GameObject).Assembly;

	public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		if (!active) go.SetActive(false);
		return go;
	}

	public static tk2dTextMesh Text(Transform parent, string name, string text = "", float x = 0, float y = 0)
	{
		var t = Go(name, parent, x, y).AddComponent<tk2dTextMesh>();
		t.text = text;
		return t;
	}

	public static T Sprite<T>(Transform parent, string name, string sprite = null, float x = 0, float y = 0) where T : tk2dBaseSprite
	{
		var s = Go(name, parent, x, y).AddComponent<T>();
		if (sprite != null) s.SetSprite(sprite);
		return s;
	}
	public static tk2dSprite Sprite(Transform parent, string name, string sprite = null, float x = 0, float y = 0) { return Sprite<tk2dSprite>(parent, name, sprite, x, y); }

	// A tappable item (collider + tk2dUIItem) sending its click to target.click, with an optional label.
	public static tk2dUIItem Button(Transform parent, string name, Component target, string click, string label = null, float x = 0, float y = 0)
	{
		var go = Go(name, parent, x, y);
		go.AddComponent<BoxCollider2D>();
		var item = Wire(go.AddComponent<tk2dUIItem>(), target, click);
		if (label != null) Text(go.transform, "Label", label);
		return item;
	}

	// Down and up go to the screen's ButtonDown / ButtonUp (press feedback) unless named.
	public static tk2dUIItem Wire(tk2dUIItem item, Component target, string click, string down = null, string up = null)
	{
		item.sendMessageTarget = target.gameObject;
		item.SendMessageOnClickMethodName = click ?? "";
		if (down == null && target is BaseController) { down = "ButtonDown"; up = "ButtonUp"; }
		item.SendMessageOnDownMethodName = down ?? "";
		item.SendMessageOnUpMethodName = up ?? "";
		return item;
	}

	public static tk2dUIToggleButton Toggle(GameObject go, bool on = false)
	{
		if (go.GetComponent<Collider2D>() == null) go.AddComponent<BoxCollider2D>();
		var item = go.GetComponent<tk2dUIItem>() ?? go.AddComponent<tk2dUIItem>();
		var toggle = go.AddComponent<tk2dUIToggleButton>();
		toggle.uiItem = item;
		toggle.IsOn = on;
		return toggle;
	}

	public static AudioSource Audio(Transform parent, string name)
	{
		var a = Go(name, parent).AddComponent<AudioSource>();
		a.clip = new AudioClip { name = name, length = 1f };
		a.playOnAwake = false;
		return a;
	}

	public static GameObject Prefab(Func<GameObject> build) { return EngineLoop.MakePrefab(build); }

	// Unity's defaults for what the scene leaves unset: empty strings, arrays and lists, new
	// [Serializable] objects; a display object (GameObject, Transform, tk2d or engine component) gets a
	// blank child of its type named after the field. Links to the game's own components stay null.
	public static T Fill<T>(T c) where T : Component
	{
		for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				if (f.GetValue(c) != null) continue;
				object v = Default(f.FieldType, c.transform, f.Name);
				if (v != null) f.SetValue(c, v);
			}
		return c;
	}

	static object Default(Type t, Transform owner, string name)
	{
		if (t == typeof(string)) return "";
		if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
		if (t == typeof(GameObject)) return Go(name, owner);
		if (t == typeof(Transform)) return Go(name, owner).transform;
		if (typeof(Component).IsAssignableFrom(t) && t.Assembly == StandIns && !typeof(Camera).IsAssignableFrom(t) && t != typeof(tk2dCamera))
			return Go(name, owner).AddComponent(t == typeof(Collider2D) ? typeof(BoxCollider2D) : t);
		if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
			return Activator.CreateInstance(t);
		return null;
	}
}
