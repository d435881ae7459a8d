using UnityEngine;

/// <summary>
/// Loads art from Resources by path.
/// </summary>
public static class ResolutionSwitchController
{
	public static Texture2D LoadTexture(string path)
	{
		return Resources.Load<Texture2D>(path);
	}
}
