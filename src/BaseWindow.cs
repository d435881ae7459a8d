using UnityEngine;

/// <summary>
/// A screen shown over the current one; it is in UI.Windows while it is open.
/// </summary>
public class BaseWindow : BaseScreen
{
	public override void Show()
	{
		base.Show();
		UI.AddWindow(this);
	}

	public override void Hide()
	{
		base.Hide();
		UI.RemoveWindow(this);
	}
}
