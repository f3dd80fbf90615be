using System;
using System.Collections.Generic;
using System.Linq;
using admob;
using Heyzap;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scenes that the example registers, through the stand-in's frame loop.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // Register keeps a name's first place, so calling it for every test leaves the build
        // indices unchanged.
        Program.RegisterScenes();
        PlayerPrefs.DeleteAll();
        Advertisement.ready = false;
        HZInterstitialAd.available = false;
        Admob.Instance().interstitialReady = false;
        MainMenu.loadingOn = false;
        levelSelection.menu_Clicked = false;
        Engine.QuitAsked = false;
        Engine.Output.Clear();
    }

    static void Open(string scene)
    {
        // Outside a press the load happens at once, and the frame that follows runs Start on the
        // new scene's scripts.
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    static T Script<T>() where T : class
    {
        // This returns the first match on an active object, or null.
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    static int Count(string line)
    {
        return Engine.Output.Count(l => l == line);
    }

    static int Ads()
    {
        return Engine.Output.Count(l => l.StartsWith("ad: "));
    }

    static string Banner()
    {
        // This gives null when no banner is kept under "defaultBanner".
        return Admob.Instance().banners.GetValueOrDefault("defaultBanner");
    }

    static Rigidbody Body(string bike)
    {
        return GameObject.Find(bike).GetComponent<Rigidbody>();
    }

    static GameObject Bike()
    {
        return Script<IncrementedIndex>().gameObject;
    }

    static void Ride(GameObject trigger)
    {
        Engine.Ride(Bike(), trigger);
        // The frame lets Update and any due timers act on what the trigger set.
        Engine.Frame();
    }

    static void PassCheckpoints()
    {
        foreach (GameObject point in Script<CheckPointList>().CheckPoints)
        {
            Ride(point);
        }
    }

    static void Park()
    {
        PassCheckpoints();
        // The slot is entered without a frame, so the caller decides how long to run afterwards.
        Engine.Ride(Bike(), GameObject.Find("ParkingSlot"));
    }

    /// <summary>
    /// Opens level2 with the given networks ready, ends it and returns the one ad shown.
    /// </summary>
    static string FirstAd(bool unity, bool heyzap, Action<GameManager> end)
    {
        Open("level2");
        // The flags are set after the level's first frame and Output is cleared, so only an ad
        // caused by end is counted.
        Advertisement.ready = unity;
        HZInterstitialAd.available = heyzap;
        Engine.Output.Clear();
        Engine.Press(() => end(GameManager.Instance));
        Engine.Frame();
        // Assert.Single fails on zero or several ad lines and returns the one line.
        return Assert.Single(Engine.Output, l => l.StartsWith("ad: "));
    }

    [Fact]
    public void MainMenuSendsGameStartOnceAndShowsBannerUnlessAdsUnlocked()
    {
        Open("Main");
        // This is AdSize.MediumRectangle, 300 by 250, at BOTTOM_RIGHT.
        Assert.Equal("300x250 BOTTOM_RIGHT", Banner());
        Open("Main");
        // Main is opened twice, yet GameStart is expected only once.
        Assert.Equal(1, Count("analytics: GameStart"));
        Assert.True(Script<MainMenu>().noAds.activeSelf);

        PlayerPrefs.SetInt("ADSUNLOCK", 1);
        Open("Main");
        Assert.False(Script<MainMenu>().noAds.activeSelf);
        Assert.Null(Banner());
    }

    [Fact]
    public void VolumeSliderSetsAndRestoresVolume()
    {
        Open("Main");
        Script<MainMenu>().soundVAlue.value = 0.25f;
        // One frame lets the menu read the new slider value.
        Engine.Frame();
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("VolumeVal"));

        Open("Main");
        Assert.Equal(0.25f, Script<MainMenu>().soundVAlue.value);
    }

    [Fact]
    public void MenuSettingsShowTheChosenControlsAndBlockTheQuitPrompt()
    {
        Open("Main");
        MainMenu menu = Script<MainMenu>();
        Engine.Press(menu.OnSettingsClicked);
        Assert.False(menu.mainMenuPanel.activeSelf);
        Engine.Hold(KeyCode.Escape);
        Engine.Frame();
        // While settings are open, a held Escape must not open the quit prompt.
        Assert.False(menu.quit_Panel.activeSelf);

        Engine.Press(menu.OnButtonsSelected);
        Engine.Frame();
        Assert.True(menu.buttonText.activeSelf);
        Assert.False(menu.tiltText.activeSelf);
        Engine.Press(menu.OnTiltSelected);
        Engine.Frame();
        Assert.True(menu.tiltText.activeSelf);
        Assert.False(menu.buttonText.activeSelf);

        Engine.Press(menu.OnSettingsBack);
        Assert.True(menu.mainMenuPanel.activeSelf);
    }

    [Fact]
    public void EscapeOpensTheQuitPromptAndYesQuits()
    {
        Open("Main");
        MainMenu menu = Script<MainMenu>();
        Engine.Hold(KeyCode.Escape);
        Engine.Frame();
        Assert.True(menu.quit_Panel.activeSelf);
        Engine.Press(menu.OnNoClicked);
        Assert.False(menu.quit_Panel.activeSelf);
        Assert.False(Engine.QuitAsked);
        Engine.Press(menu.OnYesClicked);
        Assert.True(Engine.QuitAsked);
    }

    [Fact]
    public void PlayAndBackLoadBikeSelectionAndLinksOpenTheirAddresses()
    {
        Open("Main");
        MainMenu menu = Script<MainMenu>();
        menu.OnMoreGames();
        menu.OnRateUsClicked();
        menu.OnPrivacyClicked();
        // Two of the three links open the store address, and the third opens the policy page.
        Assert.Equal(2, Count("url: https://play.google.com/store/apps/details?id=com.example.tankgame"));
        Assert.Equal(1, Count("url: https://studio.example/p/blog-page.html"));

        Engine.Press(menu.OnPlayClicked);
        Assert.Equal("BikeSelection", Application.loadedLevelName);
        Open("LevelSelection");
        Engine.Press(Script<levelSelection>().OnLevelSelBackClicked);
        // Play and the level-selection Back button each load BikeSelection, which makes 2.
        Assert.Equal(2, Count("load: BikeSelection"));
    }

    [Fact]
    public void SelectLevelShowsLoadingAndLoadsTheLevelAfterFiveSeconds()
    {
        Open("LevelSelection");
        levelSelection selection = Script<levelSelection>();
        Engine.Press(() => selection.SelectLevel(1));
        Assert.True(selection.loading_Screen.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("levelNumber"));
        Assert.Equal(1, Count("analytics: LevelStart 1"));
        // 4.9 s is 245 frames and 0.2 s is 10 more, so the load is expected between 4.9 and 5.1 s
        // after the press.
        Engine.Run(4.9f);
        Assert.Equal("LevelSelection", Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal("level2", Application.loadedLevelName);
    }

    [Fact]
    public void HomeAndNextShowTheLoadingScreenForFiveSeconds()
    {
        Open("level2");
        Engine.Press(GameManager.Instance.OnHomeClick);
        Engine.Frame();
        MainMenu menu = Script<MainMenu>();
        Assert.Equal("Main", Application.loadedLevelName);
        Engine.Run(4.9f);
        Assert.True(menu.loading_Screen.activeSelf);
        // The AdMob interstitial is made ready just before the 5 s mark, and exactly one ad is
        // expected after it.
        Admob.Instance().loadInterstitial();
        Engine.Run(0.2f);
        Assert.False(menu.loading_Screen.activeSelf);
        Assert.Equal(1, Ads());

        Open("level2");
        Engine.Press(GameManager.Instance.OnNextClick);
        Engine.Frame();
        levelSelection selection = Script<levelSelection>();
        Assert.True(selection.loading_Screen.activeSelf);
        Assert.Equal("300x250 TOP_LEFT", Banner());
        Engine.Run(4.9f);
        Assert.True(selection.loading_Screen.activeSelf);
        Engine.Run(0.2f);
        Assert.False(selection.loading_Screen.activeSelf);
        // 660x120 is not one of the stub's AdSize constants.
        Assert.Equal("660x120 BOTTOM_CENTER", Banner());
    }

    [Theory]
    [InlineData(0, "rigid_bike_fullSusp", "rigid_bike")]
    [InlineData(1, "rigid_bike", "rigid_bike_fullSusp")]
    public void LevelOneInstructionsHoldBothBikesUntilOk(int player, string picked, string other)
    {
        PlayerPrefs.SetInt("Player", player);
        Open("level1");
        GameManager manager = GameManager.Instance;
        // With the instructions up, the timer text stays null and the controls stay hidden for the
        // full second.
        Engine.Run(1);
        Assert.True(Body(picked).isKinematic);
        Assert.True(Body(other).isKinematic);
        Assert.Null(manager.timerText.text);
        Assert.False(manager.objsToFalse[0].activeSelf);

        Engine.Press(manager.OnOkClicked);
        Assert.False(Body(picked).isKinematic);
        Assert.True(Body(other).isKinematic);
        Assert.False(manager.instructionPanel.activeSelf);
        Assert.True(manager.objsToFalse.All(o => o.activeSelf));
        Engine.Run(1);
        // One second after Ok, 1:30 reads 01:29.
        Assert.Equal("01:29", manager.timerText.text);
    }

    [Fact]
    public void TimerCountsDownWrapsAMinuteAndFailsUnlessCompleted()
    {
        Open("level2");
        GameManager manager = GameManager.Instance;
        Engine.Run(1);
        Assert.Equal("01:29", manager.timerText.text);
        // After 31 s in all, 1:30 has become 0:59, and the minutes field has dropped to 0.
        Engine.Run(30);
        Assert.Equal(0, manager.minutes);
        Assert.Equal("00:59", manager.timerText.text);
        Assert.False(manager.levelFailMenu.activeSelf);
        Engine.Run(60);
        // At 91 s the time is up, so the fail menu shows and timeScale is cut to 0.0001.
        Assert.True(manager.levelFailMenu.activeSelf);
        Assert.Equal(0.0001f, Time.timeScale);
        // Frames still run at the tiny timeScale, since Run counts frames and not scaled time, so
        // the fail banner appears.
        Engine.Run(1);
        Assert.Equal("660x120 BOTTOM_CENTER", Banner());

        Open("level2");
        manager = GameManager.Instance;
        manager.seconds = 0;
        Engine.Run(1);
        // A start of 1:00, written as minutes 1 and seconds 0, must wrap to 00:59 and not go
        // negative.
        Assert.Equal("00:59", manager.timerText.text);

        Open("level2");
        manager = GameManager.Instance;
        Engine.Run(85);
        Park();
        // The parking happens 85 s in, within the 90 s limit, so the 10 s after it must end in
        // completion and not failure.
        Engine.Run(10);
        Assert.False(manager.levelFailMenu.activeSelf);
        Assert.True(manager.levelCompleteMenu.activeSelf);
    }

    [Fact]
    public void CheckpointsArePassedInOrderAndRevealTheParkingSlot()
    {
        Open("level2");
        CheckPointList checkpoints = Script<CheckPointList>();
        GameObject[] points = checkpoints.CheckPoints;
        Assert.Equal(new[] { true, false, false }, points.Select(p => p.GetComponent<MeshRenderer>().enabled));
        Assert.Equal(new[] { true, false, false }, points.Select(p => p.GetComponent<BoxCollider>().enabled));
        Ride(points[1]);
        // Riding the second checkpoint first is ignored, and the static index stays at 0.
        Assert.Equal(0, CheckPointList.checkPointsIndex);

        Ride(points[0]);
        Assert.Equal(new[] { false, true, false }, points.Select(p => p.GetComponent<MeshRenderer>().enabled));
        Assert.False(checkpoints.parkingSlot.activeSelf);
        Ride(points[1]);
        Ride(points[2]);
        // One check sound is expected per checkpoint passed in order.
        Assert.Equal(3, Count("sound: CheckSound"));
        Assert.True(checkpoints.parkingSlot.activeSelf);
        Assert.False(checkpoints.gameObject.activeSelf);
    }

    [Fact]
    public void FallsRespawnAtTheLastCheckpointAndTheThirdFails()
    {
        Open("level2");
        Transform bike = Bike().GetComponent<Transform>();
        Rigidbody body = Bike().GetComponent<Rigidbody>();
        GameObject ground = GameObject.Find("Ground");
        // The chained assignment moves the start point and keeps a copy of the struct to compare
        // against.
        Vector3 start = Script<IncrementedIndex>().playerpos.position = new Vector3(1, 2, 3);
        bike.position = new Vector3(9, 9, 9);
        Ride(ground);
        Assert.Equal(start, bike.position);
        Assert.True(body.isKinematic);
        Engine.Run(0.4f);
        Assert.True(body.isKinematic);
        Engine.Run(0.2f);
        // The respawned bike is held kinematic for between 0.4 and 0.6 s.
        Assert.False(body.isKinematic);

        GameObject first = Script<CheckPointList>().CheckPoints[0];
        Ride(first);
        Ride(ground);
        Assert.Equal(first.GetComponent<Transform>().position, bike.position);
        Assert.False(GameManager.Instance.levelFailMenu.activeSelf);
        // This is the third fall, after the first at the start point and the second at checkpoint
        // 1, and it is expected to fail the level.
        Ride(ground);
        Engine.Run(1);
        Assert.True(GameManager.Instance.levelFailMenu.activeSelf);
        Assert.Equal(1, Engine.Output.Count(l => l.StartsWith("analytics: LevelFail")));
        Assert.Equal(1, Ads());
        Assert.Equal("660x120 BOTTOM_CENTER", Banner());
    }

    [Fact]
    public void PauseFreezesTheLevelAndHomeReportsTheQuitOnce()
    {
        // On pause, Heyzap is preferred over Unity Ads, and AdMob is used when neither is ready.
        Assert.Equal("ad: Heyzap interstitial", FirstAd(true, true, m => m.OnPauseClick()));
        Assert.Equal("ad: Unity Ads interstitial", FirstAd(true, false, m => m.OnPauseClick()));
        Assert.Equal("ad: AdMob interstitial", FirstAd(false, false, m => m.OnPauseClick()));

        Engine.Output.Clear();
        Open("LevelSelection");
        Engine.Press(() => Script<levelSelection>().SelectLevel(1));
        // 5.1 s covers the loading delay, so level2 is open and timing.
        Engine.Run(5.1f);
        GameManager manager = GameManager.Instance;
        string time = manager.timerText.text;
        Engine.Press(manager.OnPauseClick);
        Assert.True(manager.pauseMenu.activeSelf);
        Assert.Equal(0.0001f, Time.timeScale);
        Engine.Run(2);
        // At timeScale 0.0001 each frame adds only 0.000002 s, so two seconds of frames leave the
        // timer text unchanged.
        Assert.Equal(time, manager.timerText.text);
        Engine.Press(manager.OnResumeClick);
        Assert.False(manager.pauseMenu.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Engine.Run(2);
        Assert.NotEqual(time, manager.timerText.text);

        Engine.Press(manager.OnPauseClick);
        Assert.Equal(1, Ads());
        PlayerPrefs.SetInt("LF", 1);
        PlayerPrefs.SetInt("CF", 1);
        // Home is expected to clear the LF and CF prefs and to load Main straight after the press
        // returns.
        Engine.Press(manager.OnHomeClick);
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(0, PlayerPrefs.GetInt("LF"));
        Assert.Equal(0, PlayerPrefs.GetInt("CF"));
        Open("level2");
        Engine.Press(GameManager.Instance.OnHomeClick);
        // Output was cleared before both Home presses, yet only one LevelQuit 1 line is expected.
        Assert.Equal(1, Count("analytics: LevelQuit 1"));
    }

    [Fact]
    public void LevelSettingsHoldTheBikeUntilButtonsArePicked()
    {
        Open("level2");
        GameManager manager = GameManager.Instance;
        Engine.Press(manager.OnSettingsClicked);
        Assert.True(manager.settingsPanel.activeSelf);
        Assert.True(Bike().GetComponent<Rigidbody>().isKinematic);
        string time = manager.timerText.text;
        Engine.Run(2);
        Assert.Equal(time, manager.timerText.text);

        Engine.Press(manager.OnButtonsSelected);
        Assert.Equal(1, PlayerPrefs.GetInt("Controls"));
        Assert.False(manager.settingsPanel.activeSelf);
        Assert.False(Bike().GetComponent<Rigidbody>().isKinematic);
        Engine.Run(2);
        Assert.NotEqual(time, manager.timerText.text);
    }

    [Fact]
    public void ParkingCompletesTheLevelUnlocksTheNextAndPaysOnce()
    {
        // The stored level number and coin total go in before level4 opens, so its scripts start
        // with them.
        PlayerPrefs.SetInt("levelNumber", 3);
        PlayerPrefs.SetInt("Coins", 1000);
        Open("level4");
        completions completion = Script<completions>();
        Park();
        Assert.True(GameManager.completion);
        Assert.True(completion.flares.activeSelf);
        Assert.True(completion.finishCamera.activeSelf);
        Assert.False(completion.mainCam.activeSelf);
        Assert.False(completion.buttonsFalse[0].activeSelf);
        // Finishing level4 sets Unlocklevel5 to 5.
        Assert.Equal(5, PlayerPrefs.GetInt("Unlocklevel5"));

        Engine.Run(4.9f);
        Assert.False(GameManager.Instance.levelCompleteMenu.activeSelf);
        Engine.Run(0.2f);
        Assert.True(GameManager.Instance.levelCompleteMenu.activeSelf);
        Engine.Ride(Bike(), GameObject.Find("ParkingSlot"));
        Engine.Run(6);
        // The coins rise by 250 only once, even though the slot is entered a second time.
        Assert.Equal(1250, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void RestartReloadsTheLevelFresh()
    {
        Open("level2");
        GameManager manager = GameManager.Instance;
        Ride(Script<CheckPointList>().CheckPoints[0]);
        Engine.Press(manager.OnPauseClick);
        // Restart is pressed while paused, and the frame after it runs the reloaded level's Start.
        Engine.Press(manager.OnRestartClick);
        Engine.Frame();
        Assert.Equal(2, Count("load: level2"));
        Assert.NotSame(manager, GameManager.Instance);
        Assert.Equal(0, CheckPointList.checkPointsIndex);
        Assert.Equal(1, Time.timeScale);
        // The reload must undo the pause: a fresh manager, checkpoint index 0, timeScale 1 and the
        // pause menu hidden.
        Assert.False(GameManager.Instance.pauseMenu.activeSelf);
    }

    [Fact]
    public void FailAdTriesUnityAdsFirstAndAdsUnlockShowsNone()
    {
        // On failure Unity Ads is preferred over Heyzap, the reverse of the pause order, and AdMob
        // comes last.
        Assert.Equal("ad: Unity Ads interstitial", FirstAd(true, true, m => GameManager.failure = true));
        Assert.Equal("ad: Heyzap interstitial", FirstAd(false, true, m => GameManager.failure = true));
        Assert.Equal("ad: AdMob interstitial", FirstAd(false, false, m => GameManager.failure = true));

        // With ADSUNLOCK set, no ad or banner may appear even though every network is ready, on
        // pause, on completion and on failure alike.
        PlayerPrefs.SetInt("ADSUNLOCK", 1);
        Advertisement.ready = true;
        HZInterstitialAd.available = true;
        Engine.Output.Clear();
        Open("level2");
        Assert.Null(Banner());
        Engine.Press(GameManager.Instance.OnPauseClick);
        Engine.Press(GameManager.Instance.OnResumeClick);
        Park();
        Assert.Equal(2, PlayerPrefs.GetInt("Unlocklevel2"));
        Engine.Run(6);
        GameManager.failure = true;
        Engine.Run(1);
        Assert.Equal(0, Ads());
        Assert.Null(Banner());
    }
}
