// What the player does, as typed commands: tap a button by its handler, type into a text input, press a
// key, and read the screen (the on-screen objects' texts, sprite names and the taps they offer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Turns typed command lines into player actions on the running scene and into a text picture of
/// it. Do splits a line and hands it to Tap, Type, Input.PressKey or Show, and each returns a
/// message to print, or null when it worked. Tap finds tk2d UI items by the component type name and
/// method they send to, the same pair Show prints after "&lt;tap", so a line Show writes can be
/// tapped back. Tappable and OnScreen decide what a player could reach for both. Nothing is cached:
/// every call searches the live scene again.
/// </summary>
public static class Player
{
	/// <summary>
	/// Instance members of any visibility, so private handlers and fields are found by reflection
	/// too.
	/// </summary>
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Runs one command line; returns what to print (null for nothing).
	public static string Do(string line)
	{
		// With a count of 4 the last piece keeps the rest of the line, so "tap A b c d" passes "c
		// d" as the argument.
		var parts = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return null;
		switch (parts[0])
		{
			case "tap":
				if (parts.Length < 3) return "usage: tap <Component> <method> [arg]";
				return Tap(parts[1], parts[2], parts.Length > 3 ? parts[3] : null);
			case "type":
				// Split again with a count of 3 so the typed text keeps its spaces: "type A.f
				// hello world" types "hello world", and a missing text types "".
				var rest = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
				if (rest.Length < 2 || !rest[1].Contains('.')) return "usage: type <Component>.<field> <text>";
				return Type(rest[1].Substring(0, rest[1].IndexOf('.')), rest[1].Substring(rest[1].IndexOf('.') + 1), rest.Length > 2 ? rest[2] : "");
			case "key":
				// The key name is matched ignoring case, so "key escape" works.
				if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out KeyCode key)) return "usage: key <KeyCode>";
				Input.PressKey(key);
				return null;
			case "show":
				return Show();
			default:
				return "unknown command: " + parts[0];
		}
	}

	// Every component of T under the active roots, hidden ones too, in hierarchy order.
	static List<T> All<T>() where T : Component
	{
		// Passing true adds inactive descendants, which is how Tap can still find a wired item and
		// report it as hidden.
		return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
			.SelectMany(t => t.GetComponentsInChildren<T>(true)).ToList();
	}

	/// <summary>
	/// GetComponent with a string matches by class name, the name Handler prints.
	/// </summary>
	static bool Targets(GameObject target, string type) { return target != null && target.GetComponent(type) != null; }

	public static bool OnScreen(Transform t)
	{
		var cam = Camera.main;
		if (cam == null) return true;
		var v = cam.WorldToViewportPoint(t.position);
		// Viewport coordinates run 0 to 1 across the view; the 0.02 margin still accepts x 1.01
		// but rejects 1.05.
		return v.x >= -0.02f && v.x <= 1.02f && v.y >= -0.02f && v.y <= 1.02f;
	}

	static string Tappable(tk2dUIItem item)
	{
		// The first check that fails gives the reason; null means tappable. An item with no
		// Collider2D passes the collider check.
		if (item == null || !item.gameObject.activeInHierarchy) return "hidden";
		if (!OnScreen(item.transform)) return "off screen";
		var c = item.GetComponent<Collider2D>();
		if (c != null && !c.enabled) return "disabled";
		return null;
	}

	// Does what a tap on the item wired to Type.method does: a group's toggle by index, a toggle, a button
	// (the arg picks one of all wired to it, in order, tappable or not); with nothing wired, the handler is called
	// as the code's own events do.
	public static string Tap(string type, string method, string arg = null)
	{
		// A missing or non-numeric arg leaves index 0, which the clamped lookups below turn into
		// the first match.
		bool hasIndex = int.TryParse(arg, out int index);
		// Groups are tried before lone toggles and plain buttons, so a method wired to a group
		// always needs an index.
		var group = All<tk2dUIToggleButtonGroup>().FirstOrDefault(g => Targets(g.sendMessageTarget, type) && g.SendMessageOnChangeMethodName == method);
		if (group != null)
		{
			if (!hasIndex || index < 0 || index >= group.ToggleBtns.Length) return "pick one of " + group.ToggleBtns.Length + ": tap " + type + " " + method + " <index>";
			return Click(group.ToggleBtns[index].uiItem);
		}
		var toggles = All<tk2dUIToggleButton>().Where(t => Targets(t.sendMessageTarget, type) && t.SendMessageOnToggleMethodName == method).ToList();
		// Out-of-range indexes clamp: with 2 toggles, index 9 taps the second and -1 the first.
		if (toggles.Count > 0) return Click(toggles[Math.Clamp(index, 0, toggles.Count - 1)].uiItem);
		var items = All<tk2dUIItem>().Where(i => Targets(i.sendMessageTarget, type) && i.SendMessageOnClickMethodName == method).ToList();
		if (items.Count > 0)
		{
			if (hasIndex) return Click(items[Math.Clamp(index, 0, items.Count - 1)]);
			// Without an index, hidden copies are skipped for the first tappable match; if none
			// can be tapped, the first match's reason is shown.
			var shown = items.FirstOrDefault(i => Tappable(i) == null);
			return shown != null ? Click(shown) : "not tappable (" + Tappable(items[0]) + ")";
		}
		// No UI wiring matched, so the handler is called by reflection on the first active
		// MonoBehaviour whose class name is exactly type.
		var target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == type);
		if (target == null) return "no active " + type;
		var m = target.GetType().GetMethods(Members).FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
		if (m == null) return type + " has no " + method;
		var ps = m.GetParameters();
		// Only zero- or one-parameter methods qualify; an unsupported parameter type or a missing
		// arg sends null.
		object value = ps.Length == 0 ? null : Parse(arg, ps[0].ParameterType);
		target.SendMessage(method, value, SendMessageOptions.RequireReceiver);
		return null;
	}

	static object Parse(string arg, Type t)
	{
		// Numbers parse with the invariant culture, so "1.5" reads the same on every machine; text
		// that does not parse throws out of Do.
		if (arg == null) return null;
		if (t == typeof(string)) return arg;
		if (t == typeof(int)) return int.Parse(arg, CultureInfo.InvariantCulture);
		if (t == typeof(float)) return float.Parse(arg, CultureInfo.InvariantCulture);
		if (t == typeof(bool)) return bool.Parse(arg);
		return null;
	}

	static string Click(tk2dUIItem item)
	{
		// Checked again because an explicit index in Tap can pick an item that is hidden, off
		// screen or disabled.
		string why = Tappable(item);
		if (why != null) return "not tappable (" + why + ")";
		item.SimulateClick();
		return null;
	}

	public static string Type(string type, string field, string text)
	{
		var owner = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == type);
		if (owner == null) return "no active " + type;
		var f = owner.GetType().GetField(field, Members);
		if (!(f?.GetValue(owner) is tk2dUITextInput input)) return type + "." + field + " is not a text input";
		// A hidden or off-screen input is refused, as a player could not type into it.
		if (!input.gameObject.activeInHierarchy || !OnScreen(input.transform)) return "not on screen";
		input.Text = text;
		return null;
	}

	// The screen, one object a line in hierarchy order: texts in quotes, sprite names in brackets, what a tap does.
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, 0, sb);
		return sb.ToString().TrimEnd('\n');
	}

	static void Show(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeInHierarchy) return;
		var parts = new List<string>();
		// Off-screen objects add nothing, but their children are still visited since they may lie
		// on screen.
		if (OnScreen(t))
		{
			foreach (var text in t.GetComponents<tk2dTextMesh>()) if (text.text != "") parts.Add("\"" + text.text + "\"");
			foreach (var s in t.GetComponents<tk2dBaseSprite>()) if (s.CurrentSprite?.name != null) parts.Add("[" + s.CurrentSprite.name + "]");
			foreach (var input in t.GetComponents<tk2dUITextInput>()) parts.Add("<type " + InputOwner(input) + " ...> \"" + input.Text + "\"");
			var item = t.GetComponent<tk2dUIItem>();
			var toggle = t.GetComponent<tk2dUIToggleButton>();
			var group = toggle == null ? null : All<tk2dUIToggleButtonGroup>().FirstOrDefault(g => g.ToggleBtns.Contains(toggle));
			// One tap per object: a group beats a lone toggle, which beats a plain item; an item
			// with an empty click method shows none.
			if (group != null && group.sendMessageTarget != null)
				parts.Add("<tap " + Handler(group.sendMessageTarget, group.SendMessageOnChangeMethodName) + " " + Array.IndexOf(group.ToggleBtns, toggle) + ">" + (toggle.IsOn ? " (selected)" : ""));
			else if (toggle != null && toggle.sendMessageTarget != null)
				parts.Add("<tap " + Handler(toggle.sendMessageTarget, toggle.SendMessageOnToggleMethodName) + "> (" + (toggle.IsOn ? "on" : "off") + ")");
			else if (item != null && item.sendMessageTarget != null && item.SendMessageOnClickMethodName != "")
				parts.Add("<tap " + Handler(item.sendMessageTarget, item.SendMessageOnClickMethodName) + ">" + (Tappable(item) == "disabled" ? " (disabled)" : ""));
		}
		if (parts.Count > 0) sb.Append(new string(' ', depth * 2)).Append(t.name).Append(": ").Append(string.Join(" ", parts)).Append('\n');
		// Depth grows only under objects that printed a line, so a silent "UI" root puts its
		// printed children at depth 0.
		foreach (Transform child in t) Show(child, parts.Count > 0 ? depth + 1 : depth, sb);
	}

	static string Handler(GameObject target, string method)
	{
		// The first component declaring the method gives the name Tap's Targets accepts; with
		// none, the GameObject's name is printed.
		var c = target.GetComponents<MonoBehaviour>().FirstOrDefault(x => x.GetType().GetMethods(Members).Any(m => m.Name == method));
		return (c != null ? c.GetType().Name : target.name) + " " + method;
	}

	static string InputOwner(tk2dUITextInput input)
	{
		// Looks for this exact instance in every active component's tk2dUITextInput fields, giving
		// the "Type.field" form the type command takes.
		foreach (var c in Object.FindObjectsOfType<MonoBehaviour>())
			foreach (var f in c.GetType().GetFields(Members))
				if (f.FieldType == typeof(tk2dUITextInput) && f.GetValue(c) == (object)input) return c.GetType().Name + "." + f.Name;
		return input.name;
	}
}
