using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// The UI root: finds screens and windows by their object names under it, keeps one current screen
/// and a list of windows open over it.
/// </summary>
public class UI : MonoBehaviour
{
	private const string FirstScreen = "MainScreen";

	private static UI _instance;
	public static BaseScreen CurrentScreen;

	private static List<BaseWindow> _windows = new List<BaseWindow>();
	private List<BaseScreen> _screens = new List<BaseScreen>();

	public static ReadOnlyCollection<BaseWindow> Windows
	{
		get { return _windows.AsReadOnly(); }
	}

	public void Awake()
	{
		_instance = this;
		CurrentScreen = null;
		_windows.Clear();
	}

	public void Start()
	{
		_screens.Clear();
		_screens.AddRange(GetComponentsInChildren<BaseScreen>(true));
		for (int i = 0; i < _screens.Count; i++)
		{
			if (!_screens[i].Inited)
			{
				_screens[i].Init();
			}
		}
		for (int i = 0; i < _screens.Count; i++)
		{
			_screens[i].Hide();
		}
		ShowScreen(FirstScreen);
	}

	public static BaseScreen ShowScreen(string name)
	{
		BaseScreen screen = Find(name);
		if (screen == null)
		{
			return null;
		}
		return ShowScreen(screen);
	}

	/// <summary>
	/// Closes every open window and the current screen, then shows the given one. The current
	/// screen is switched before Show runs, so a screen may pass on to another one from its Show.
	/// Showing the current screen again hides and shows it, which restarts it.
	/// </summary>
	public static BaseScreen ShowScreen(BaseScreen screen)
	{
		CloseWindows(null);
		if (CurrentScreen != null)
		{
			CurrentScreen.Hide();
		}
		CurrentScreen = screen;
		screen.Show();
		return screen;
	}

	/// <summary>
	/// Shows a window over the current screen. keepOthers false closes the other open windows
	/// first; true leaves them open beneath it.
	/// </summary>
	public static BaseWindow ShowWindow(string name, bool keepOthers = false)
	{
		BaseScreen screen = Find(name);
		if (screen == null)
		{
			return null;
		}
		BaseWindow window = screen as BaseWindow;
		if (window == null)
		{
			Debug.LogError("UI: " + name + " is not a window");
			return null;
		}
		if (!keepOthers)
		{
			CloseWindows(window);
		}
		window.Show();
		return window;
	}

	public static void AddWindow(BaseWindow window)
	{
		if (!_windows.Contains(window))
		{
			_windows.Add(window);
		}
	}

	public static void RemoveWindow(BaseWindow window)
	{
		_windows.Remove(window);
	}

	private static void CloseWindows(BaseWindow except)
	{
		BaseWindow[] open = _windows.ToArray();
		for (int i = 0; i < open.Length; i++)
		{
			if (open[i] != except)
			{
				open[i].Hide();
			}
		}
	}

	private static BaseScreen Find(string name)
	{
		List<BaseScreen> screens = _instance._screens;
		for (int i = 0; i < screens.Count; i++)
		{
			if (screens[i].name == name)
			{
				return screens[i];
			}
		}
		Debug.LogError("UI: no screen named " + name);
		return null;
	}
}
