// The scene and prefabs that the Unity editor held, built in code. Everything is made under inactive
// roots and the inspector values are set; then the roots are switched on in order (camera, services,
// UI) so Awake/OnEnable run in hierarchy order, and Start runs in the host's first frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static class Scene
	{
		/// <summary>
		/// Every parentless object made by Go, in the order made. Build switches them on in this
		/// order, so the camera wakes first, then the services, then the UI.
		/// </summary>
		public static readonly List<GameObject> Roots = new List<GameObject>();
		/// <summary>
		/// These are the wiring steps that OnChange holds back. WireLate runs each of them once and
		/// then clears the list.
		/// </summary>
		static readonly List<Action> _late = new List<Action>();
		/// <summary>
		/// These are the only field types Fill creates. Public fields of any other type are left as
		/// they are.
		/// </summary>
		static readonly Type[] Parts = { typeof(GameObject), typeof(Transform), typeof(UILabel), typeof(UITexture), typeof(UISprite),
			typeof(UIToggle), typeof(Animation), typeof(NumberInput), typeof(TopListItem) };
		static Transform _ui, _prefabs;

		static GameObject Go(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			// A root starts inactive, so nothing under it gets Awake or OnEnable until Build
			// switches the root on. Children stay active themselves and wake with their root.
			if (parent == null) { go.SetActive(false); Roots.Add(go); }
			return go;
		}
		static T Add<T>(string name, Transform parent) where T : Component { return Go(name, parent).AddComponent<T>(); }
		/// <summary>
		/// Returns the same object, so it can wrap a constructor call inline.
		/// </summary>
		static GameObject Off(GameObject go) { go.SetActive(false); return go; }
		// A marker: an object the game shows and hides, labelled with its name.
		static GameObject Mark(string name, Transform p) { return Off(Label(name, p, name).gameObject); }
		static UILabel Label(string name, Transform p, string text)
		{
			UILabel l = Add<UILabel>(name, p);
			l.text = text;
			return l;
		}
		// A button (labelled with its name) whose onClick runs the calls, as wired in the inspector.
		static GameObject Btn(string name, Transform p, params EventDelegate.Callback[] calls)
		{
			UIButton b = Label(name, p, name).gameObject.AddComponent<UIButton>();
			foreach (EventDelegate.Callback c in calls) b.onClick.Add(new EventDelegate(c));
			return b.gameObject;
		}
		// NGUI sends no change events before a toggle has started; these are added after UI.Start.
		static void OnChange(UIToggle t, EventDelegate.Callback call) { _late.Add(() => t.onChange.Add(new EventDelegate(call))); }
		static EventDelegate.Callback Show(string screen) { return () => UI.ShowScreen(screen); }

		// Fills the inspector references left empty: a child named after the field for each label,
		// sprite, texture, toggle, animation, list row and number input, and a hidden marker for each
		// GameObject or Transform.
		static T Fill<T>(T c, string skip = null) where T : Component
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type t = f.FieldType;
				// A field is skipped when it was already set before Fill, when its type is not in
				// Parts, or when it is the field named by skip. That is why callers assign their
				// own references before calling Fill.
				if (f.GetValue(c) != null || Array.IndexOf(Parts, t) < 0 || f.Name == skip) continue;
				if (t == typeof(GameObject)) f.SetValue(c, Mark(f.Name, c.transform));
				else if (t == typeof(Transform)) f.SetValue(c, Mark(f.Name, c.transform).transform);
				else f.SetValue(c, Fill(Go(f.Name, c.transform).AddComponent(t)));
			}
			return c;
		}
		/// <summary>
		/// A screen object starts off under the inactive UI root, and its empty fields are filled
		/// at once.
		/// </summary>
		static T Screen<T>(string name) where T : BaseScreen { return Fill(Off(Go(name, _ui)).AddComponent<T>()); }
		static BaseWindow Window(string name, params EventDelegate.Callback[] ok)
		{
			BaseWindow w = Screen<BaseWindow>(name);
			// The first call hides the window, then the ok calls run in the order passed.
			EventDelegate.Callback[] calls = new EventDelegate.Callback[ok.Length + 1];
			calls[0] = w.Hide;
			ok.CopyTo(calls, 1);
			// The button is named from the window's name with "ProposelWindow" or "Window"
			// removed. For example, "RateProposelWindow" gives "RateOk" and "NotEnoughFishWindow"
			// gives "NotEnoughFishOk".
			Btn(name.Replace("ProposelWindow", "").Replace("Window", "") + "Ok", w.transform, calls);
			// Online looks this button up by the name "Close", so the name must not change.
			Btn("Close", w.transform, w.Hide);
			return w;
		}
		static GameObjectPull Pull(string name, Transform p, GameObject prefab, int perLine)
		{
			GameObjectPull pull = Add<GameObjectPull>(name, p);
			pull.Prefab = prefab;
			// The grid on the pull's own object lays out the copies, perLine to a row.
			pull.gameObject.AddComponent<UIGrid>().maxPerLine = perLine;
			return pull;
		}

		public static void Build()
		{
			// Clearing lets Build run again without keeping earlier roots or late wiring in the
			// lists.
			Roots.Clear();
			_late.Clear();
			GameObject cam = Go("Camera", null);
			cam.AddComponent<Camera>();
			cam.AddComponent<UICamera>();
			Transform services = Go("Services", null).transform;
			_ui = Go("UI", null).transform;
			_ui.gameObject.AddComponent<UI>();
			// Prefabs are assets: their root stays off, so only their copies wake.
			_prefabs = Go("Prefabs", null).transform;

			Engine engine = Add<Engine>("Engine", services);
			engine.FullBuild = false;
			engine.Bundle = "org.example.tiles";
			engine.BundleFull = "org.example.tiles.full";
			engine.AdmobAndroidKey = engine.UnityAndroidKey = engine.PushwooshCode = engine.PushwooshProject = "test";
			Add<HttpRequestMaster>("HttpRequestMaster", services);
			ASound sound = Add<ASound>("ASound", services);
			sound.MusicSource = Add<AudioSource>("MusicSource", sound.transform);
			sound.EffectSource = Add<AudioSource>("EffectSource", sound.transform);
			Add<Notification>("Notification", services).Label = Label("NotificationText", services, "");
			// The lock screen marker sits under the UI root, not under the services.
			Add<LevelLoader>("LevelLoader", services).Lockscreen = Mark("Lockscreen", _ui);

			// Editor must run after Menus, because it finds the "EditorScreen" object that Menus
			// creates.
			Menus(engine);
			Game(engine);
			Online(engine);
			Editor();

			foreach (GameObject r in Roots)
			{
				// The prefab root stays off, so the prefabs never wake. Only the copies made from
				// them do.
				if (r.transform != _prefabs) r.SetActive(true);
			}
		}

		/// <summary>
		/// To be called once UI.Start has run. Earlier, NGUI toggles send no change events.
		/// </summary>
		public static void WireLate()
		{
			foreach (Action a in _late) a();
			_late.Clear();
		}

		static void Menus(Engine engine)
		{
			Transform m = Screen<MainMenuScreen>("MainScreen").transform;
			Btn("PlayButton", m, Show("StageScreen"));
			// This button has no click calls. Its GameSettings is given LevelScreen further down.
			GameSettings random = Btn("RandomButton", m).AddComponent<GameSettings>();
			random.ShowGenerate = true;
			GameSettings editor = Btn("EditorButton", m).AddComponent<GameSettings>();
			Btn("OnlineButton", m, engine.OpenOnline);
			Btn("TopButton", m, engine.OpenLeaderboard);
			Btn("AchievementsButton", m, engine.OpenAchivements);
			Btn("AvatarsButton", m, Show("ProfileAvatarsScreen"));
			Btn("SettingsButton", m, Show("SettingsScreen"));
			Btn("LangButton", m, Show("LangScreen"));
			OpenUrlButton link = Label("SiteButton", m, "SiteButton").gameObject.AddComponent<OpenUrlButton>();
			link.url = "https://example.org/";
			link.tracker = "Site";

			DailyBonusScreen daily = Screen<DailyBonusScreen>("DailyBonusScreen");
			Transform d = daily.transform;
			daily.CharacterPanels = new GameObject[] { Mark("CharacterA", d), Mark("CharacterB", d) };
			daily.Animations = new Animation[5];
			daily.DayLabel = new UILabel[5];
			daily.PrizeLabel = new UILabel[5];
			// There are five day slots. Animations, DayLabel and PrizeLabel are index-aligned
			// arrays of length 5.
			for (int i = 0; i < 5; i++)
			{
				daily.Animations[i] = Add<Animation>("Day" + (i + 1), d);
				// Every day has its own children named "Day" and "Prize", so a name lookup must
				// start from that day's Animation.
				daily.DayLabel[i] = Label("Day", daily.Animations[i].transform, "");
				daily.PrizeLabel[i] = Label("Prize", daily.Animations[i].transform, "");
			}
			Btn("CollectButton", d, daily.CollectPrize);

			SettingsScreen settings = Screen<SettingsScreen>("SettingsScreen");
			// Sound, Music and Ads exist here only because Screen's Fill created them.
			foreach (UIToggle t in new UIToggle[] { settings.Sound, settings.Music, settings.Ads })
			{
				t.gameObject.AddComponent<BoxCollider>();
				t.gameObject.AddComponent<UIPlaySound>();
				t.gameObject.AddComponent<SwipeToggle>().Toggle = t;
				OnChange(t, settings.OnValueUpdate);
			}
			Btn("NoAdsButton", settings.transform, settings.OnShowAdPopup).AddComponent<FullController>();
			Btn("SettingsBack", settings.transform, Show("MainScreen"));

			LangScreen lang = Screen<LangScreen>("LangScreen");
			SystemLanguage[] langs = { SystemLanguage.English, SystemLanguage.Russian };
			lang.Langs = new LangSettings[langs.Length];
			for (int i = 0; i < langs.Length; i++)
			{
				UIToggle t = Add<UIToggle>(langs[i].ToString(), lang.transform);
				// Toggles sharing a group are mutually exclusive in NGUI. Group 3 keeps the
				// languages apart from the profile tabs, which use group 2.
				t.group = 3;
				lang.Langs[i] = new LangSettings { Lang = langs[i], Toggle = t };
				// t is declared inside the loop, so each lambda captures its own toggle.
				OnChange(t, () => lang.OnLangChange(t.gameObject, t.value));
			}
			// The first entry, English, is the default.
			lang.DefaultLang = lang.Langs[0];
			Btn("LangBack", lang.transform, Show("MainScreen"));

			ProfileAvatarsScreen avatars = Screen<ProfileAvatarsScreen>("ProfileAvatarsScreen");
			// The avatar item lives under the prefab root and stays inactive. The list shows 4 per
			// row.
			avatars.Pull = Pull("AvatarList", avatars.transform, Fill(Add<AvatarListItem>("AvatarItem", _prefabs)).gameObject, 4);
			avatars.Grid = avatars.Pull.GetComponent<UIGrid>();
			Btn("AvatarsBack", avatars.transform, Show("MainScreen"));

			BaseWindow rate = Window("RateProposelWindow", engine.OnRateApp);
			Btn("RateLater", rate.transform, rate.Hide, engine.OnRateLater);
			Btn("RateNo", rate.transform, rate.Hide, engine.OnRateNo);
			Window("HelpProposelWindow", engine.ShowVideoAction);
			Window("ChargeProposelWindow", engine.ShowVideoAction);
			Window("FullProposelWindow", engine.OpenFull);
			Window("AuthSocialGameWindow", engine.AuthSocialGame);
			Window("InternetNotReachableWindow");
			Window("InternetNotReachableAdsWindow");

			// The random puzzle's settings, and the editor (both opened by GameSettings buttons).
			BaseScreen level = Screen<BaseScreen>("LevelScreen");
			random.LevelScreen = level;
			BattleSizeControl size = Fill(Add<BattleSizeControl>("SizeControl", level.transform));
			// Backgrounds and Items are index-aligned: index 0 is "3 x 3" with "bg/size_3".
			size.Backgrounds = new string[] { "bg/size_3", "bg/size_4", "bg/size_5", "bg/size_6" };
			size.Items = new string[] { "3 x 3", "4 x 4", "5 x 5", "6 x 6" };
			ComplexityControl cx = Fill(Add<ComplexityControl>("ComplexityControl", level.transform));
			// Characters, Names and ComplexityConts are index-aligned, four entries each. For
			// example, "hard" pairs with the factor 2.
			cx.Characters = new string[] { "char_easy", "char_normal", "char_hard", "char_expert" };
			cx.Names = new string[] { "lng_complexity_easy", "lng_complexity_normal", "lng_complexity_hard", "lng_complexity_expert" };
			cx.ComplexityConts = new float[] { 1f, 1.5f, 2f, 3f };
			Btn("StartBattleGenerate", level.transform).AddComponent<StartBattleGenerate>();
			Btn("LevelBack", level.transform, Show("MainScreen"));
			// This screen gets no Fill and no content here. Editor() finds it by name and builds
			// it.
			editor.LevelScreen = Off(Go("EditorScreen", _ui)).AddComponent<EditorScreen>();
		}

		static void Game(Engine engine)
		{
			BaseScreen screen = Screen<BaseScreen>("GameScreen");
			Transform g = screen.transform;

			// The tutorial wakes before BattleUI, whose OnEnable resets it.
			Tutorial tut = Add<Tutorial>("Tutorial", g);
			Transform t = tut.transform;
			// The fake buttons start hidden. The real ones are assigned below, when the game
			// buttons are built.
			tut.BackButtonFake = Off(Btn("BackButtonFake", t, tut.NextPhase));
			tut.ResetButtonFake = Off(Btn("ResetButtonFake", t, tut.OnReset));
			tut.HelpButtonFake = Off(Btn("HelpButtonFake", t, tut.OnHelp));
			tut.HelpButtonContinue = Off(Btn("HelpButtonContinue", t, tut.OnContinue));

			// The chips are children of the board, like the boxes; Player has no Awake.
			Battle battle = Add<Battle>("Battle", g);
			// Index 0 is the final colour, because FinalColorIndex is 0.
			battle.Colors = new Color[] { new Color(0.95f, 0.95f, 0.9f), new Color(0.3f, 0.7f, 1f), new Color(1f, 0.5f, 0.2f) };
			battle.OffColor = new Color(0.2f, 0.2f, 0.2f, 0.5f);
			battle.FinalColorIndex = 0;
			// 100 matches the 100 x 100 collider given to the box prefab below.
			battle.BoxWidth = battle.BoxHeight = 100;
			battle.RootPanel = g.gameObject.AddComponent<UIPanel>();
			battle.Player = Fill(Add<Player>("Player", battle.transform));
			battle.ReversePlayer = Fill(Add<Player>("ReversePlayer", battle.transform));
			battle.Player.gameObject.AddComponent<Animation>();
			battle.ReversePlayer.gameObject.AddComponent<Animation>();

			// The box prefab is built field by field rather than with Fill, and it stays under the
			// inactive prefab root.
			Box b = Add<Box>("Box", _prefabs);
			GameObject box = b.gameObject;
			b.Sprite = box.AddComponent<UISprite>();
			box.AddComponent<Animation>();
			box.AddComponent<AnimatedAlpha>();
			box.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
			b.SpriteColor = Add<UISprite>("SpriteColor", box.transform);
			b.LockObject = Off(Add<UISprite>("LockObject", box.transform).gameObject);
			b.WarpObject = Mark("WarpObject", box.transform);
			b.MoveArrow = Off(Add<Animation>("MoveArrow", box.transform).gameObject);
			b.RotateArrow = Off(Add<Animation>("RotateArrow", box.transform).gameObject);
			battle.BoxPrefab = box;

			BattleUI bui = Add<BattleUI>("BattleUI", g);
			battle.BattleUI = bui;
			bui.Battle = battle;
			bui.Player = battle.Player;
			bui.Tutorial = Mark("Level1Tutorial", bui.transform);
			Transform gb = (bui.GameButtons = Go("GameButtons", bui.transform)).transform;
			// The back button is kept so that BattleInput can put its Animation on the same
			// object.
			GameObject back = tut.BackButtonReal = Btn("BackButton", gb, battle.OnPlayerMoveBack);
			tut.ResetButtonReal = Btn("ResetButton", gb, battle.OnResetLevel);
			bui.HelpButton = tut.HelpButtonReal = Btn("HelpButton", gb, battle.OnPlayPath);
			battle.HelpButton = bui.HelpButton.AddComponent<Animation>();
			Btn("HomeButton", gb, bui.OnHome);
			Transform eb = (bui.EditorButtons = Go("EditorButtons", bui.transform)).transform;
			bui.SaveButton = Btn("SaveButton", eb, battle.SaveLevel);
			Btn("EditorHome", eb, Show("EditorScreen"));
			// These Fill calls come after the explicit assignments, so only the fields still empty
			// get markers. This includes the tutorial's real and fake buttons, which are already
			// set.
			Fill(bui);
			Fill(tut);

			BattleInput input = Add<BattleInput>("BattleInput", g);
			input.Battle = battle;
			input.Player = battle.Player;
			input.ReversePlayer = battle.ReversePlayer;
			input.MoveSence = 30;
			input.BackButton = back.AddComponent<Animation>();
			// EditorControls comes from Fill, so it is a hidden marker. The editor buttons below
			// show only when it is shown.
			Transform ec = Fill(input).EditorControls;
			Btn("SwitchButton", ec, battle.SwitchBox);
			Btn("ArrowButton", ec, battle.OnMoveBox);
			Btn("WarpButton", ec, battle.OnWarp);
			Btn("RotateButton", ec, battle.OnRotateArrow);
			Btn("LockButton", ec, battle.OnLock);
			Btn("StartButton", ec, battle.SetPlayerStartPosition);
			Btn("ReverseButton", ec, battle.SetReversePlayerStartPosition);

			VictoryScreen victory = Screen<VictoryScreen>("Victory");
			Btn("NextButton", victory.transform, victory.Next);
			Btn("StagesButton", victory.transform, victory.ToStages);


			// Fill runs last on this screen, after the explicit references are set, so it adds
			// only what is missing.
			StageScreen stage = Off(Go("StageScreen", _ui)).AddComponent<StageScreen>();
			Transform st = stage.transform;
			stage.Stages = new string[] { "stage/stage_1", "stage/stage_2", "stage/stage_3", "stage/stage_4", "stage/stage_5" };
			stage.MoveSence = 100;
			stage.MovedObjects = Go("MovedObjects", st).transform;
			LevelBox lb = Fill(Add<LevelBox>("LevelBox", _prefabs));
			lb.ShowBoxClip = "ShowBox";
			lb.DragStarClip = "DragStar";
			lb.OpenLevelColor = new Color(1f, 1f, 1f);
			lb.CloseLevelColor = new Color(0.5f, 0.5f, 0.5f);
			// Level boxes are laid out 5 to a row.
			stage.BoxPull = Pull("Levels", stage.MovedObjects, lb.gameObject, 5);
			stage.Grid = stage.BoxPull.GetComponent<UIGrid>();
			stage.StageTitle = Label("StageTitle", stage.MovedObjects, "");
			stage.MoreLevels = Off(Btn("MoreLevels", st, engine.OpenMoreLevels));
			// The order is Next first, then Prev.
			stage.StageControlls = new GameObject[] { Btn("NextStage", st, stage.Next), Btn("PrevStage", st, stage.Prev) };
			Btn("StageBack", st, Show("MainScreen"));
			stage.Popup = Mark("Popup", st);
			stage.PopupStars = Label("PopupStars", stage.Popup.transform, "");
			stage.PopupMaxStars = Label("PopupMaxStars", stage.Popup.transform, "");
			Fill(stage);
		}

		static void Online(Engine engine)
		{
			TourScreen tour = Screen<TourScreen>("OnlineScreen");
			Btn("BlizButton", tour.transform, tour.OnBliz);
			Btn("TournamentButton", tour.transform, tour.OnBuyTournament);
			Btn("AddFishButton", tour.transform, tour.OnAddFish);
			Btn("OnlineBack", tour.transform, Show("MainScreen"));
			BaseWindow fish = Window("FishProposelWindow", tour.OnAcceptAds, engine.ShowVideoAction);
			// Close now runs Hide first, then OnRejectAds.
			fish.transform.Find("Close").GetComponent<UIButton>().onClick.Add(new EventDelegate(tour.OnRejectAds));
			Window("NotEnoughFishWindow", tour.OnAddFish);

			TournamentTopScreen top = Screen<TournamentTopScreen>("TournamentTopScreen");
			// One row prefab serves both lists. A perLine of 1 gives a single column.
			GameObject row = Fill(Add<TopListItem>("TopRow", _prefabs)).gameObject;
			top.WorldPull = Pull("World", top.transform, row, 1);
			top.WorldGrid = top.WorldPull.GetComponent<UIGrid>();
			top.FriendsPull = Pull("Friends", top.transform, row, 1);
			top.FriendsGrid = top.FriendsPull.GetComponent<UIGrid>();
			Btn("TourPlay", top.transform, top.Play);
			Btn("TourBack", top.transform, Show("OnlineScreen"));

			Btn("EndOk", Screen<EndChalangeScreen>("EndChalangeScreen").transform, Show("TournamentTopScreen"));
			Screen<BlizStartScreen>("BlizStartScreen");
			Btn("BlizEndOk", Screen<BlizEndScreen>("BlizEndScreen").transform, Show("OnlineScreen"));

			ProfileTopScreen pt = Off(Go("ProfileTopScreen", _ui)).AddComponent<ProfileTopScreen>();
			string[] tabs = { "WorldTab", "DailyTab", "LeagueTab" };
			EventDelegate.Callback[] shows = { pt.OnWorld, pt.OnDaily, pt.OnLeague };
			for (int i = 0; i < 3; i++)
			{
				UIToggle tab = Add<UIToggle>(tabs[i], pt.transform);
				tab.group = 2;
				// The callback is copied per iteration, so each tab's lambda calls its own
				// handler.
				EventDelegate.Callback call = shows[i];
				// onChange fires when a toggle turns on and when it turns off. Only the toggle
				// that turned on calls its handler.
				OnChange(tab, () => { if (UIToggle.current.value) call(); });
				if (i == 0) pt.StartToggle = tab;
			}
			pt.Shower = Add<UIControlsShower>("Rows", pt.transform);
			Fill(pt);
			// UserPlace and UserScore exist only after the Fill above. The shower's controls list
			// them first, then the five top rows.
			List<GameObject> rows = new List<GameObject> { pt.UserPlace.gameObject, pt.UserScore.gameObject };
			pt.TopList = new TopListItem[5];
			for (int i = 0; i < 5; i++)
			{
				pt.TopList[i] = Fill(Add<TopListItem>("Top" + (i + 1), pt.Shower.transform));
				rows.Add(pt.TopList[i].gameObject);
			}
			pt.Shower.Controls = rows.ToArray();
			Btn("TopBack", pt.transform, Show("MainScreen"));
		}

		static void Editor()
		{
			EditorScreen ed = _ui.Find("EditorScreen").GetComponent<EditorScreen>();
			Transform e = ed.transform;
			ed.RootPanel = ed.gameObject.AddComponent<UIPanel>();
			ed.ListPanel = Add<UIPanel>("List", e);
			ed.Grid = Add<UIGrid>("Grid", ed.ListPanel.transform);
			ed.Grid.maxPerLine = 3;
			EditorLevelItem li = Fill(Add<EditorLevelItem>("LevelItem", _prefabs));
			li.gameObject.AddComponent<UIWidget>();
			// ItemToggle's Awake reads Item.Selected, so Item must be set before any copy wakes.
			li.gameObject.AddComponent<ItemToggle>().Item = li;
			ed.LevelPrefab = li.gameObject;
			// The field "Selected" is skipped, so the folder item gets no child for it.
			EditorFolderItem fi = Fill(Add<EditorFolderItem>("FolderItem", _prefabs), "Selected");
			fi.gameObject.AddComponent<UIWidget>();
			ed.FolderPrefab = fi.gameObject;

			Transform du = (ed.DefaultUI = Go("DefaultUI", e)).transform;
			Btn("NewFolder", du, () => UI.ShowWindow("EditorFolderViewer"));
			ed.SortFun = Fill(Label("SortFun", du, "SortFun").gameObject.AddComponent<SortToggleCtrl>());
			ed.SortComplexity = Fill(Label("SortComplexity", du, "SortComplexity").gameObject.AddComponent<SortToggleCtrl>());
			Btn("EditorBack", du, Show("MainScreen"));
			ed.MoveButton = Off(Btn("MoveButton", e, ed.StartMoveSelected));
			ed.MoveUI = Off(Go("MoveUI", e));
			Btn("PasteButton", ed.MoveUI.transform, ed.PastSelected);
			Btn("CancelMove", ed.MoveUI.transform, ed.CancelSelected);

			EditorFolderViewer fv = Off(Go("EditorFolderViewer", _ui)).AddComponent<EditorFolderViewer>();
			Btn("SaveFolder", fv.transform, fv.SaveFolder);
			fv.DeleteButton = Btn("DeleteFolder", fv.transform, fv.DeleteFolder);
			Btn("CancelFolder", fv.transform, fv.Hide);
			Fill(fv);

			EditorLevelViewer lv = Off(Go("EditorLevelViewer", _ui)).AddComponent<EditorLevelViewer>();
			Transform v = lv.transform;
			lv.LoadButton = Btn("LoadButton", v, lv.StartLevel).GetComponent<UIButton>();
			lv.SaveButton = Btn("SavePrefs", v, lv.SavePrefs);
			lv.CloneButton = Btn("CloneButton", v, lv.CloneLevel).GetComponent<UIButton>();
			Btn("RemoveButton", v, lv.RemoveLevel);
			Btn("CancelButton", v, lv.OnCancel);
			Fill(lv);
			// This comes after Fill, which creates both inputs. Both are then capped at 10.
			lv.Ustars.MaxValue = lv.Ucomplexity.MaxValue = 10;
			OnChange(lv.ToBuild, lv.OnUiChange);
			lv.LevelName.gameObject.AddComponent<LabelInput>().onChange.Add(new EventDelegate(lv.OnUiChange));
		}
	}

	// A name field's input: typing into its label (the set command) runs onChange, as NGUI's input
	// field does.
	public class LabelInput : MonoBehaviour
	{
		public List<EventDelegate> onChange = new List<EventDelegate>();
	}

	// The editor's level item wires its check box to itself, as its prefab's inspector did.
	public class ItemToggle : MonoBehaviour
	{
		public EditorLevelItem Item;

		void Awake()
		{
			// This runs once for each copy as it wakes, wiring that copy's check box to that copy.
			Item.Selected.onChange.Add(new EventDelegate(Item.OnSelected));
		}
	}
}
