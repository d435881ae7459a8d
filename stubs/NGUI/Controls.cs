// Stand-in for the UI kit's controls: toggle, button, grid, scroll view, spring, click sound, UI camera,
// and the AddChild helper.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> mAll = new List<UIToggle>();

	// The toggle whose onChange is running.
	public static UIToggle current;

	// Toggles sharing a group other than 0: at most one of them is on.
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;

	public bool value { get { return mValue; } set { Set(value); } }

	void Awake()
	{
		mAll.RemoveAll(t => t == null);
		if (!mAll.Contains(this)) mAll.Add(this);
	}

	void OnDestroy()
	{
		mAll.Remove(this);
	}

	public void Set(bool state)
	{
		Awake();
		if (mValue == state) return;
		if (state && group != 0)
		{
			foreach (UIToggle t in mAll.ToArray())
			{
				if (t != this && t.group == group) t.Set(false);
			}
		}
		mValue = state;
		UIToggle prev = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = prev;
	}

	// A click flips the toggle; a toggle that is on in a group stays on.
	void OnClick()
	{
		if (group == 0 || !mValue) Set(!mValue);
	}
}

public class UIButton : MonoBehaviour
{
	// The button whose onClick is running.
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mEnabled = true;

	// A disabled button also disables its collider, so it can no longer be hit.
	public bool isEnabled
	{
		get { return enabled && mEnabled; }
		set
		{
			mEnabled = value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}

	void OnClick()
	{
		if (!isEnabled || current != null) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Cells per row; 0 puts every child in one row.
	public int maxPerLine;
	public Comparison<Transform> onCustomSort;

	// Lays the active children out in rows, sorted by onCustomSort or else by name.
	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		Comparison<Transform> cmp = onCustomSort ?? ((a, b) => string.CompareOrdinal(a.gameObject.name, b.gameObject.name));
		list = list.OrderBy(t => t, Comparer<Transform>.Create(cmp)).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = list[i].localPosition.z;
			list[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, z);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
}

// Moves its object toward target a bit each frame, then stops.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 p = transform.localPosition;
		float k = Math.Min(1f, strength * Time.deltaTime);
		Vector3 next = Vector3.Lerp(p, target, k);
		if ((target - next).magnitude < 0.01f)
		{
			next = target;
			enabled = false;
		}
		transform.localPosition = next;
	}
}

public class UIPlaySound : MonoBehaviour
{
	public void Play()
	{
		Debug.Log("UIPlaySound: click sound on " + gameObject.name);
	}
}

public class UICamera : MonoBehaviour
{
	// The camera that turns the pointer into rays for the UI.
	public static Camera currentCamera;

	void Awake()
	{
		currentCamera = GetComponent<Camera>();
	}
}

public static class NGUITools
{
	// A copy of prefab placed under parent (the copy keeps the prefab's local position, rotation and scale).
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return (GameObject)UnityEngine.Object.Instantiate(prefab, parent.transform);
	}
}
