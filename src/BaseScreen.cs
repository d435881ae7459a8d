using UnityEngine;

/// <summary>
/// A screen under the UI root; UI calls Init once, then Show and Hide as screens change.
/// </summary>
public class BaseScreen : MonoBehaviour
{
	public bool Inited { get; private set; }

	public virtual void Init()
	{
		Inited = true;
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}
}
