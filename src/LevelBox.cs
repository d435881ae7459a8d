/*
 * One level tile on the stage map. Show colours it by IsOpen and shows no star while Steps is 0.
 * OnClick starts an open level in GameScreen. Press and drag events go to StageScreen, so swipes
 * that begin over a tile still change stage.
 */
using UnityEngine;

public class LevelBox : MonoBehaviour {
	public Animation Anim;
	public string ShowBoxClip;
	public string DragStarClip;

	public GameObject YellowStar;
	public GameObject WhiteStar;
	public UISprite Box;

	public Color OpenLevelColor;
	public Color CloseLevelColor;

	public bool IsStar = false;
	public bool IsOpen = false;
	public GameData.Level Level;

	[ContextMenu("Show")]
	public void Show()
	{
		Box.color = IsOpen ? OpenLevelColor : CloseLevelColor;
		YellowStar.SetActive(Level.Steps != 0 && IsStar);
		WhiteStar.SetActive(Level.Steps != 0 && !IsStar);

		Anim.enabled = true;
		Anim.Play(ShowBoxClip);
	}


	public void OnClick()
	{
		if(IsOpen)
		{
			Battle.ResetGameParams();
			LevelData.Selected = null;
			Battle.Level = Level;
			Battle.LoadMode = true;

			GoogleAnalyticsV4.instance.LogEvent("Level", "Start", "Level " + Level.GlobalId, 1);

			UI.ShowScreen("GameScreen");
		}
	}

	public void DragStar(float delay)
	{
		if(delay != 0f)
		{
			Invoke("OnDragStar", delay);
		}
		else
		{
			OnDragStar();
		}
	}

	void OnDragStar()
	{
		Anim.enabled = true;
		Anim.Play(DragStarClip);
	}

	void Update()
	{
		// Turns the Animation off once a clip ends. Show and OnDragStar turn it back on before
		// playing.
		if(Anim.enabled && !Anim.isPlaying)
		{
			Anim.enabled = false;
		}
	}

	public void OnPress(bool value)
	{
		StageScreen.instance.OnPress(value);
	}
	public void OnDrag(Vector2 delta)
	{
		StageScreen.instance.OnDrag(delta);
	}
}
