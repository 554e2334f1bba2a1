// Stands in for 2D Toolkit (tk2d): UI items, toggles, text input, layouts and scroll areas, as state; clicks are simulated.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";

	[field: NonSerialized] public event Action OnDown, OnUp, OnClick, OnRelease;
	[field: NonSerialized] public event Action<tk2dUIItem> OnDownUIItem, OnUpUIItem, OnClickUIItem, OnReleaseUIItem;

	// What a tap on the item does: down, up, click and release, each raising its events and sending
	// its message to sendMessageTarget. A hidden item or one whose collider is off takes no tap.
	public bool SimulateClick()
	{
		if (!gameObject.activeInHierarchy) return false;
		Collider2D c = GetComponent<Collider2D>();
		if (c != null && !c.enabled) return false;
		Raise(OnDown, OnDownUIItem, SendMessageOnDownMethodName);
		Raise(OnUp, OnUpUIItem, SendMessageOnUpMethodName);
		Raise(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
		Raise(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
		return true;
	}

	void Raise(Action e, Action<tk2dUIItem> eItem, string method)
	{
		if (e != null) e();
		if (eItem != null) eItem(this);
		tk2dUI.Send(sendMessageTarget, method, this);
	}
}

static class tk2dUI
{
	internal static void Send(GameObject target, string method, object arg)
	{
		if (target != null && !string.IsNullOrEmpty(method)) target.SendMessage(method, arg, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public tk2dUIItem uiItem;
	[SerializeField] bool isOn;
	public bool isInToggleGroup;
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = "";
	[field: NonSerialized] public event Action<tk2dUIToggleButton> OnToggle;

	// Setting IsOn only changes the state; a click toggles it and raises OnToggle.
	public bool IsOn { get { return isOn; } set { isOn = value; } }

	[NonSerialized] tk2dUIItem hooked;

	// Listens to uiItem (this object's item when unset); Start catches an item set after creation.
	void Hook(tk2dUIItem item)
	{
		if (hooked == item) return;
		if (hooked != null) hooked.OnClick -= ButtonClick;
		hooked = item;
		if (hooked != null) hooked.OnClick += ButtonClick;
	}

	void OnEnable() { Hook(uiItem != null ? uiItem : GetComponent<tk2dUIItem>()); }
	void Start() { OnEnable(); }
	void OnDisable() { Hook(null); }

	void ButtonClick()
	{
		if (isInToggleGroup && isOn) return;
		isOn = !isOn;
		if (OnToggle != null) OnToggle(this);
		tk2dUI.Send(sendMessageTarget, SendMessageOnToggleMethodName, this);
	}
}

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	[SerializeField] tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
	[SerializeField] int selectedIndex;
	public GameObject sendMessageTarget;
	public string SendMessageOnChangeMethodName = "";
	[field: NonSerialized] public event Action<tk2dUIToggleButtonGroup> OnChange;

	public tk2dUIToggleButton[] ToggleBtns { get { return toggleBtns; } }

	public tk2dUIToggleButton SelectedToggleButton
	{
		get { return selectedIndex >= 0 && selectedIndex < toggleBtns.Length ? toggleBtns[selectedIndex] : null; }
	}

	// A new index turns its button on and the others off, then raises OnChange.
	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (value == selectedIndex) return;
			selectedIndex = value;
			ApplySelection();
			if (OnChange != null) OnChange(this);
			tk2dUI.Send(sendMessageTarget, SendMessageOnChangeMethodName, this);
		}
	}

	// The given buttons replace the group's buttons.
	public void AddNewToggleButtons(tk2dUIToggleButton[] newToggleBtns)
	{
		foreach (tk2dUIToggleButton b in toggleBtns)
			if (b) { b.OnToggle -= ButtonToggle; b.isInToggleGroup = false; }
		Join(newToggleBtns);
	}

	void Awake() { Join(toggleBtns); }

	void Join(tk2dUIToggleButton[] btns)
	{
		toggleBtns = btns;
		foreach (tk2dUIToggleButton b in toggleBtns)
		{
			if (!b) continue;
			b.isInToggleGroup = true;
			b.OnToggle -= ButtonToggle;
			b.OnToggle += ButtonToggle;
		}
		ApplySelection();
	}

	void ApplySelection()
	{
		for (int i = 0; i < toggleBtns.Length; i++) if (toggleBtns[i]) toggleBtns[i].IsOn = i == selectedIndex;
	}

	void ButtonToggle(tk2dUIToggleButton btn)
	{
		if (btn.IsOn) SelectedIndex = Array.IndexOf(toggleBtns, btn);
	}
}

public class tk2dUITextInput : MonoBehaviour
{
	[SerializeField] string text = "";
	public string Text { get { return text; } set { text = value ?? ""; } }
}

public class tk2dUILayout : MonoBehaviour
{
	public Vector3 bMin, bMax;
}

[Serializable]
public class tk2dUILayoutItem
{
	public GameObject gameObj;
	public tk2dUILayout layout;
	public bool inLayoutList;
	public bool fixedSize;
	public float sizeProportion = 1f;
}

public class tk2dUILayoutContainerSizer : tk2dUILayout
{
	public bool horizontal;
	public float spacing;
	public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();

	// Stacks the items from the origin, rightwards or downwards: each takes its layout's size plus spacing.
	public void Refresh()
	{
		float offset = 0;
		foreach (tk2dUILayoutItem item in layoutItems)
		{
			if (item.gameObj == null) continue;
			Transform t = item.gameObj.transform;
			Vector3 p = t.localPosition;
			if (horizontal) p.x = offset; else p.y = -offset;
			t.localPosition = p;
			Vector3 size = item.layout != null ? item.layout.bMax - item.layout.bMin : Vector3.zero;
			offset += (horizontal ? Mathf.Abs(size.x) : Mathf.Abs(size.y)) + spacing;
		}
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	[SerializeField] float contentLength = 1, visibleAreaLength = 1, percent;
	public GameObject sendMessageTarget;
	public string SendMessageOnScrollMethodName = "";
	[field: NonSerialized] public event Action<tk2dUIScrollableArea> OnScroll;
	public float currentSwipeVelocity;

	public float ContentLength { get { return contentLength; } set { contentLength = value; Place(); } }
	public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = value; Place(); } }

	// 0 to 1 across the part of the content that doesn't fit; a change moves the content and raises OnScroll.
	public float Value
	{
		get { return percent; }
		set
		{
			value = Mathf.Clamp01(value);
			if (value == percent) return;
			percent = value;
			Place();
			if (OnScroll != null) OnScroll(this);
			tk2dUI.Send(sendMessageTarget, SendMessageOnScrollMethodName, this);
		}
	}

	public void stopInertia() { currentSwipeVelocity = 0; }

	void Place()
	{
		if (contentContainer == null) return;
		Transform t = contentContainer.transform;
		Vector3 p = t.localPosition;
		float d = percent * Mathf.Max(0, contentLength - visibleAreaLength);
		if (scrollAxes == Axes.XAxis) p.x = -d; else p.y = d;
		t.localPosition = p;
	}
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;

	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dUIManager>();
			if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return instance;
		}
	}

	// The camera that renders the control's layer.
	public Camera GetUICameraForControl(GameObject go)
	{
		foreach (Camera cam in FindObjectsOfType<Camera>())
			if ((cam.cullingMask & (1 << go.layer)) != 0) return cam;
		return null;
	}
}
