/*
 * Shows the level tiles of one stage at a time and slides between stages. Next and Prev come from
 * buttons or from a horizontal swipe seen through OnPress and OnDrag. They change Index and start
 * a slide that Update drives with _time. When the slide ends, SetStage saves Index, rebuilds the
 * tiles from the pool and applies the star and full-version gates.
 */
using UnityEngine;

public class StageScreen : BaseScreen
{
	public static StageScreen instance;
	public string[] Stages;
	public Transform MovedObjects;
	public Transform MovedBackground;

	public UITexture MainBack;
	public UITexture SupportBack;

	public GameObjectPull BoxPull;
	public UIGrid Grid;

	public UILabel Stars;
	public GameObject Popup;
	public UILabel PopupStars;
	public UILabel PopupMaxStars;
	public UILabel StageTitle;
	public UITexture StarFill;
	public GameObject Soon;
	public GameObject MoreLevels;
	public GameObject[] StageControlls;

	/// <summary>
	/// Outside the full version, Next cannot move beyond this index, and SetStage shows MoreLevels
	/// at it.
	/// </summary>
	public const int FullVersionLevel = 4;
	public int Index;

	Vector3 _backgroundFrom;
	Vector3 _center = new Vector3(0f, 0f, 0f);
	Vector3 _objectsTo;

	float _time;

	public float MoveSence;
	float _deltaMove;

	bool _startMove;

	public override void Show ()
	{
		base.Show();

		instance = this;

		Index = PlayerPrefs.GetInt("stage_index", 0);
		SetStage();
		MainBack.mainTexture = ResolutionSwitchController.LoadTexture(Stages[Index]);
		// A _time of 1 leaves Update's slide idle, because SetStage already ran above.
		_time = 1f;
	}

	public void Next()
	{
		if(Index + 1 >= Stages.Length || Index + 1 >= GameData.Game.Stages.Length)
			return;

		if(!Engine.IsFull && Index >= FullVersionLevel)
			return;

		Index++;

		_backgroundFrom = new Vector3(1640f, 0f, 0f);
		_objectsTo = new Vector3(-1640f, 0f, 0f);
		_time = 0f;

		SupportBack.mainTexture = ResolutionSwitchController.LoadTexture(Stages[Index]);

		MovedBackground.localPosition = _backgroundFrom;
		MovedBackground.SetActive(true);

		Popup.SetActive(false);
	}

	public void Prev()
	{
		if(Index - 1 < 0)
			return;

		Index--;
		
		_backgroundFrom = new Vector3(-1640f, 0f, 0f);
		_objectsTo = new Vector3(1640f, 0f, 0f);
		_time = 0f;
		
		SupportBack.mainTexture = ResolutionSwitchController.LoadTexture(Stages[Index]);
		
		MovedBackground.localPosition = _backgroundFrom;
		MovedBackground.SetActive(true);
		
		Popup.SetActive(false);


		Soon.SetActive(false);
		StageControlls.SetActive(true);

		if(!Engine.IsFull)
		{
			MoreLevels.SetActive(Index >= FullVersionLevel);
		}
	}

	public void Update()
	{
		if(_time >= 0f && _time < 1f)
		{
			// At speed 3 a slide takes about a third of a second.
			_time += Time.deltaTime * 3f;
			if(_time >= 1f)
			{
				MovedObjects.localPosition = _center;
				MovedBackground.SetActive(false);
				MainBack.mainTexture = ResolutionSwitchController.LoadTexture(Stages[Index]);
				SetStage();
			}
			else
			{
				MovedBackground.localPosition = Vector3.Lerp(_backgroundFrom, _center, _time);
				MovedObjects.localPosition = Vector3.Lerp(_center, _objectsTo, _time);
			}
		}
	}

	public void SetStage()
	{
		PlayerPrefs.SetInt("stage_index", Index);
		PlayerPrefs.Save();
		BoxPull.HideAll();

		GameData.Level[] levels = GameData.Game.Stages[Index].Levels;
		bool isOpenLevel = true;

		StageTitle.text = Localization.Get("lng_m_stage") + " " + (Index + 1);
		Stars.text = GameData.Game.Stars.ToString();
		if(!Engine.IsFull && Index >= FullVersionLevel)
		{
			MoreLevels.SetActive(true);
			StageControlls.SetActive(false);
			return;
		}

		if(Index > 0 && levels.Length > 0)
		{
			int currentStars = GameData.Game.Stars;
			// Each stage after the first needs 25 stars per index, so stage index 2 needs 50
			// stars.
			isOpenLevel = currentStars >= Index * 25;
			if(!isOpenLevel)
			{
				PopupStars.text = currentStars.ToString();
				PopupMaxStars.text = (Index * 25).ToString();
				Popup.SetActive(true);
				// For example, 30 of 50 stars fills 0.6 of the bar.
				StarFill.fillAmount = (float)currentStars / (Index * 25);
				return;
			}
		}

		for(int i = 0; i < levels.Length; i++)
		{
			var item = BoxPull.Get();
			item.SetActive(true);

			// Names snake through rows of five: even rows count 0 to 4 and odd rows 5 down to 1,
			// so i=7 gives "1_3".
			if((i / 5) % 2 == 0)
			{
				item.name = (i / 5) + "_" + i % 5;
			}
			else
			{
				item.name = (i / 5) + "_" + (5 - i % 5);
			}

			LevelBox lb = item.GetComponent<LevelBox>();
			lb.IsOpen = isOpenLevel;
			lb.IsStar = levels[i].Star;
			lb.Level = levels[i];
			// The next tile opens only if this level has steps recorded, so levels unlock one
			// after another.
			isOpenLevel = levels[i].Steps > 0;

			lb.Show();
		}

		if(levels.Length == 0)
		{
			Soon.SetActive(true);
			StageControlls.SetActive(false);
		}
		else
		{
			Soon.SetActive(false);
		}
		Grid.Reposition();
	}

	public void DragStars()
	{
		for(int i = 0; i < BoxPull.Items.Count; i++)
		{
			if(BoxPull.Items[i].activeSelf && BoxPull.Items[i].GetComponent<LevelBox>().IsStar)
			{
				// Every other pool slot starts 0.15 s later, so the star animations are staggered.
				BoxPull.Items[i].GetComponent<LevelBox>().DragStar(i % 2 == 0 ? 0f : 0.15f);
			}
		}
	}

	public override void Hide ()
	{
		base.Hide ();
	}

	public void OnPress(bool value)
	{
		_startMove = value;
	}

	public void OnDrag(Vector2 delta)
	{
		if(!_startMove)
		{
			return;
		}

		// Mostly vertical drags are ignored and add nothing to the distance.
		if(Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
		{
			return;
		}

		_deltaMove += delta.x;
		// Dragging left past MoveSence goes to the next stage and right goes to the previous one.
		// The gesture then ends until the next press.
		if(_deltaMove < -MoveSence)
		{
			_deltaMove = 0f;
			Next();
			_startMove = false;
			return;
		}
		
		if(_deltaMove > MoveSence)
		{
			_deltaMove = 0f;
			Prev();
			_startMove = false;
			return;
		}
	}
}
