/*
 * App-wide singleton that survives scene loads. Awake loads the user, restores the Fish currency
 * from its encrypted pref or sets 10, and configures push and Play Games. Start counts launches,
 * counts down the rate prompt and sets up ads. Update saves Fish whenever its value changes.
 * Interstitial calls go first to the rate window when the countdown is at 0, then, for lite
 * builds, to a Unity video or an AdMob interstitial, each followed by a 120 s cooldown. Rewarded
 * videos go through a proposal window and grant the stored callback on completion. Social sign-in
 * fills user identity and fetches server data.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;
using System.Text;

using Random = UnityEngine.Random;
public class Engine : MonoBehaviour
{
    public static Engine Instance;

    /// <summary>
    /// Inspector-set identifiers; most come in pairs, and FullBuild chooses the Full variant where
    /// a property or Awake does so.
    /// </summary>
    public string AnaliticsKey;
    public string AnaliticsFullKey;
    public string AnaliticsIOSKey;
    public string AnaliticsIOSFullKey;
    public string AdmobAndroidKey;
    public string AdmobIOSKey;
    public string UnityAndroidKey;
    public string UnityIOSKey;
    public string Bundle;
    public string BundleFull;
    public string AppleId;
    public string AppleIdFull;
    public string PushwooshCode;
    public string PushwooshCodeFull;
    public string PushwooshProject;
    public string PushwooshProjectFull;
    public string FlurryKey;
    public string FlurryKeyFull;

    public bool FullBuild;

    public string AnaliticsCode
    {
        get 
        {
            return FullBuild ? AnaliticsFullKey : AnaliticsKey;
        }
    }

    public static GameData.User User = new GameData.User();

    public string GooglePlayLink
    {
        get
        {
            return "market://details?id=" + Bundle;
        }
    }

    public string GooglePlayLinkFull
    {
        get
        {
            return "market://details?id=" + BundleFull;
        }
    }

    public string AppStoreLink
    {
        get
        {
            return "itms-apps://itunes.apple.com/app/" + AppleId;
        }
    }

    public string AppStoreLinkFull
    {
        get
        {
            return "itms-apps://itunes.apple.com/app/" + AppleIdFull;
        }
    }

    public static Texture2D GetIco(int id)
    {
        return ResolutionSwitchController.LoadTexture(string.Format("ico/ico_{0}", id + 1));
    }

    /// <summary>
    /// Reads through Instance, so it is only valid after Awake has run.
    /// </summary>
    public static bool IsFull
    {
        get { return Instance.FullBuild; }
    }

    /// <summary>
    /// Stored in protected form; it is loaded in Awake and written back by Update.
    /// </summary>
    public static ProtectedSystem.ProtectedParameter Fish = new ProtectedSystem.ProtectedParameter();

    /// <summary>
    /// Update saves Fish only when IsChange reports a new value.
    /// </summary>
    UiFieldUpdater<int> _money = new UiFieldUpdater<int>();

    public void Awake()
    {
        Instance = this;
        User.Load();
        if(PlayerPrefs.HasKey("fm"))
        {
            Fish.SetEncryptionValue(PlayerPrefs.GetString("fm"));  
        }
        else
        {
            Fish.Value = 10;
        }

        // Push settings are assigned before Pushwoosh.Instance is read just below.
        Pushwoosh.APP_CODE = FullBuild ? PushwooshCodeFull : PushwooshCode;
        Pushwoosh.GCM_PROJECT_NUMBER = FullBuild ? PushwooshProjectFull : PushwooshProject;

        PushNotificationsAndroid notifications = Pushwoosh.Instance;

        GameData.DailyBonus.Load();

        TournamentTimeLeft = GameData.Tournament.TimeLeft;

        var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public void Start()
    {
        DontDestroyOnLoad(gameObject);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GoogleAnalyticsV4.instance.StartSession();

        // Rate countdown: starts at 3 and drops once per launch until 0, when ShowInterstitial
        // opens the rate window. Launches 1, 2 and 3 leave 2, 1 and 0. Negative values, set by
        // Rate or No, are never decremented, so the window stays off. Later resets it to 3.
        _rateSkip = PlayerPrefs.GetInt("rate", 3);
        if (_rateSkip > 0)
        {
            _rateSkip--;
            PlayerPrefs.SetInt("rate", _rateSkip);
        }
       

        // Launch counter, also used for ad timing and logged with rate answers.
        _gameStart = PlayerPrefs.GetInt("gamestart", 0);
        _gameStart++;
        PlayerPrefs.SetInt("gamestart", _gameStart);
        PlayerPrefs.Save();
        InitAds();

        AuthSocialGame();
    }


    public void Update()
    {
        if (_money.IsChange(Fish.Value))
        {
            PlayerPrefs.SetString("fm", Fish.GetEncryptionValue());
            PlayerPrefs.Save();
        }
    }

    public void OnDestroy()
    {
        GoogleAnalyticsV4.instance.StopSession();
    }

    public void OnRateApp()
    {
        _rateSkip = -1;
        PlayerPrefs.SetInt("rate", -2);
        PlayerPrefs.Save();
        GoogleAnalyticsV4.instance.LogEvent("Rate", "Rate", "GameStarted: " + _gameStart, 0);


        // Opens the store page for the build in use.
        if (IsFull)
        {
            OpenFull();
        }
        else
        {
            OpenLite();
        }
    }

    public void OnRateLater()
    {
        _rateSkip = 3;
        PlayerPrefs.SetInt("rate", _rateSkip);
        PlayerPrefs.Save();
        GoogleAnalyticsV4.instance.LogEvent("Rate", "Later", "GameStarted: " + _gameStart, 0);
    }

    public void OnRateNo()
    {
        _rateSkip = -1;
        PlayerPrefs.SetInt("rate", -1);
        PlayerPrefs.Save();
        GoogleAnalyticsV4.instance.LogEvent("Rate", "No", "GameStarted: " + _gameStart, 0);
    }

    public void OpenFull()
    {
        if (!IsFull)
        {
            GoogleAnalyticsV4.instance.LogEvent("Ads", "NoAds", "OpenFull", 1);
        }
        Application.OpenURL(GooglePlayLinkFull);
    }

    public void OpenMoreLevels()
    {
        if (!IsFull) 
            GoogleAnalyticsV4.instance.LogEvent("Ads", "MoreLevels", "OpenFull", 1); 
         Application.OpenURL(GooglePlayLinkFull);
    }

    public void OpenLite()
    {
        Application.OpenURL(GooglePlayLink);
    }

    static float _nextInterstitial;
    static float _nextVideo;
    private static int _rateSkip;
    private static int _gameStart;
    private static bool _videoAds;

    /// <summary>
    /// First launch waits 600 s before the first interstitial, and launches 2–5 wait 300 s. Later
    /// launches return 0, so an interstitial may show at once.
    /// </summary>
    static float GetAdsTimer()
    {
        if(_gameStart == 1)
        {
            return Time.time + 600;
        }
        if (_gameStart > 1 && _gameStart <= 5)
        {
            return Time.time + 300;
        }

        return 0;
    }

    /// <summary>
    /// Only for lite builds. It preloads an interstitial and enables one Unity video for launches
    /// beyond the fifth.
    /// </summary>
    void InitAds()
    {
        if (IsFull) return;
        NewInterstitial();

        _nextInterstitial = GetAdsTimer();

        _videoAds = _gameStart > 5;

        if (Advertisement.isSupported)
        {
            Advertisement.Initialize(UnityAndroidKey, false);
        }
        else
        {
            Debug.Log("Platform not supported");
        }
    }

    #region Interstitial

    public static InterstitialAd Interstitial;

    /// <summary>
    /// Returns true when a window or ad was shown, or for full builds; returns false when nothing
    /// was shown. The rate window is checked before the full-build check, so it applies to both
    /// builds.
    /// </summary>
    public static bool ShowInterstitial()
    {
        if (_rateSkip == 0)
        {
            UI.ShowWindow("RateProposelWindow");
            return true;
        }

        if (IsFull)
        {
            return true;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        

        if (_nextInterstitial > Time.time)
        {
            Debug.Log("Ad break");
            return false;
        }
     
       
        // A Unity video, when one is due and ready, takes the slot instead of an AdMob
        // interstitial.
        if (_videoAds && Advertisement.IsReady("defaultZone"))
        {
            // The flag is set only in InitAds, so at most one Unity video is shown per session.
            _videoAds = false;
            _nextInterstitial = Time.time + 120f;
            Advertisement.Show("defaultZone", null);
            return true;
        }
        return ShowInterstitialProcess();
    }

    /// <summary>
    /// A new interstitial is requested after showing or when not loaded, so a later call has a
    /// fresh load.
    /// </summary>
    private static bool ShowInterstitialProcess()
    {
        if (Interstitial.IsLoaded())
        {
            _nextInterstitial = Time.time + 120f;
            Debug.Log("Ad show!");
            Interstitial.Show();
            NewInterstitial();
            return true;
        }
        
        Debug.Log("Ad not loaded");
        NewInterstitial();
        return false;
    }

    static void NewInterstitial()
    {
        // Replaces the static ad and always uses the Android AdMob key.
        Interstitial = new InterstitialAd(Instance.AdmobAndroidKey);

        Debug.Log("Ad new request");
        AdRequest request = new AdRequest.Builder().Build();
        Interstitial.LoadAd(request);
    }

    #endregion

    #region videoAds

    static System.Action _success;
    static VideoAdsEvent _event;

    public static void ShowVideoAds(System.Action success, VideoAdsEvent @event = VideoAdsEvent.None)
    {
        // Only lite non-winners, or any Fish request, go through the ad path; others get success
        // at once. In the ad path, offline shows a window and grants nothing. A None request
        // inside its cooldown is granted without an ad. An unready video still grants the reward
        // except for Fish.
        if ((!IsFull && !GameData.Tournament.IsWinner) || @event == VideoAdsEvent.Fish)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("Internet not reachable, can't show ads");
                UI.ShowWindow("InternetNotReachableAdsWindow");
                return;
            }

            if (@event == VideoAdsEvent.None && _nextVideo > Time.time)
            {
                success.Invoke();
                return;
            }

            if (!Advertisement.IsReady("rewardedVideoZone"))
            {
                Debug.Log("Video not ready!");
                if (success != null && @event != VideoAdsEvent.Fish)
                {
                    success.Invoke();
                }
                GoogleAnalyticsV4.instance.LogEvent("Ads", "NotReady", "RewardedVideo", 0);
                return;
            }

            // The reward is stored and granted later by ShowVideoAction after the proposal window
            // is confirmed, or at once for None, which has no window. A newer request overwrites
            // an older one.
            _success = success;
            _event = @event;
            switch (@event)
            {
                case VideoAdsEvent.Help:
                    UI.ShowWindow("HelpProposelWindow");
                    break;
                case VideoAdsEvent.Charge:
                    UI.ShowWindow("ChargeProposelWindow");
                    break;
                case VideoAdsEvent.Fish:
                    UI.ShowWindow("FishProposelWindow");
                    break;
                case VideoAdsEvent.None:
                    Instance.ShowVideoAction();
                    break;

            }
            return;

        }

        success.Invoke();
    }


    public void ShowVideoAction()
    {
        // The reward fires only on a finished view with a stored callback; only None requests
        // start the 120 s cooldown.
        Advertisement.Show("rewardedVideoZone", new ShowOptions
        {
            resultCallback = result =>
            {
                Debug.Log(result.ToString());
                if (result == ShowResult.Finished)
                {
                    if (_success != null)
                    {
                        _success();
                        GoogleAnalyticsV4.instance.LogEvent("Ads", "Viewed", "RewardedVideo", 0);

                        if (_event == VideoAdsEvent.None)
                        {
                            _nextVideo = Time.time + 120;
                        }
                    }
                }
            }
        });
    }

    #endregion

    public static float TournamentTimeLeft;

    public static string ConvertTime(float time)
    {
        // Formats as minutes:seconds. For example, 125 gives "2:05". Seconds are cut to whole
        // seconds like the minutes, so 119.7 gives "1:59".
        return string.Format("{0}:{1:00}", (int)(time / 60f), (int)(time % 60f));
    }

    [ContextMenu("ResetTournament")]
    public void ResetTournament()
    {
        GameData.Tournament.Attempt = 0;
        GameData.Tournament.Access = false;
        GameData.Tournament.Score = 0;
    }

    public void OpenOnline()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UI.ShowWindow("InternetNotReachableWindow");
            return;
        }

        UI.ShowScreen("OnlineScreen");
    }


    public void AuthSocialGame()
    {
        // The callback runs whether or not sign-in succeeded, and AttachUserData handles both
        // cases.
        Social.localUser.Authenticate(success =>
        {
            Debug.Log("#Social auth: " + success);
            AttachUserData();
        });
    }

    public static bool AssertSocialAuthorized()
    {
        if (Social.localUser.authenticated)
        {
            return true;
        }

        UI.ShowWindow("AuthSocialGameWindow", false);

        return false;
    }



    static void AttachUserData()
    {
        // Without sign-in, the top list, blitz top, progress and achievements are fetched
        // directly. With sign-in, identity is set first and the top list waits until friends load.
        if (!Social.localUser.authenticated)
        {
            Server.GetTop();
            Server.GetBlitzTop();
            Server.GetProgress();
            GameData.Achievements.LoadAchievements();
            Debug.Log("#Social: NO AUTH");            
            return;
        }

        User.UID = Social.localUser.id;
        User.Name = Social.localUser.userName;
        User.Friends = new string[0];

        Social.localUser.LoadFriends(OnLoadFriends);

        Server.GetBlitzTop();
        Server.GetProgress();
        GameData.Achievements.LoadAchievements();
        Debug.Log("#Social: AUTH SUCCESS");
    }


    /// <summary>
    /// The success flag is ignored: whatever friends list exists is copied and then the top list is
    /// fetched.
    /// </summary>
    static void OnLoadFriends(bool success)
    {
        User.Friends = new string[Social.localUser.friends.Length];
        for (int i = 0; i < Social.localUser.friends.Length; i++)
        {
            User.Friends[i] = Social.localUser.friends[i].id;
        }

        Server.GetTop();
    }

    public void OpenAchivements()
    {
        if (AssertSocialAuthorized())
        {
            Social.ShowAchievementsUI();
            GoogleAnalyticsV4.instance.LogScreen("Achievements");
        }
    }

    public void OpenLeaderboard()
    {
        UI.ShowScreen("ProfileTopScreen");
        GoogleAnalyticsV4.instance.LogScreen("Leaderboard");
    }

    public void ResetAchievements()
    {
        // Resets every achievement item, then saves prefs.
        for (var i = 0; i < GameData.Achievements.Items.Length; i++)
        {
            GameData.Achievements.Items[i].ResetAchievement();
        }

        PlayerPrefs.Save();
    }
}
