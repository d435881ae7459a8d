/*
 * Stores this button's editor and generate flags in Battle, clears any loaded or selected level,
 * then opens LevelScreen.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
	public BaseScreen LevelScreen;

	public bool ShowGenerate;
	public bool EditorMode;

	public void OnClick()
	{
		Battle.EditorMode = EditorMode;
		Battle.ShowGenerate = ShowGenerate;
		Battle.LoadMode = false;
		LevelData.Selected = null;
		UI.ShowScreen(LevelScreen);
	}
}
