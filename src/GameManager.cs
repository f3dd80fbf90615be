/*
 * Runs one level's session: ad banners and interstitials, a minutes-and-seconds countdown, pause
 * and settings menus, respawn at the last checkpoint, and the completion and failure screens.
 * Update polls the static completion and failure flags each frame, and the countdown sets
 * failTimer when it runs out. Start resets those statics because static fields outlive scene
 * reloads. Pause, fail and complete set Time.timeScale to 0.0001, and a bike is frozen by making
 * its Rigidbody kinematic. PlayerPrefs "Player" picks the bike: 0 for rigid_bike_fullSusp, 1 for
 * rigid_bike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Heyzap;
using admob;

public class GameManager : MonoBehaviour
{
    public GameObject pauseButton, pauseMenu, levelFailMenu, levelCompleteMenu;
    public GameObject instructionPanel, settingsPanel;
    public GameObject[] objsToFalse;
    public Text timerText;
    public static bool failed;
    public static bool pauseTrue;
    public static bool failTimer;
    /// <summary>
    /// The countdown's start values come from the scene's inspector settings, since both fields are
    /// public and serialized.
    /// </summary>
    public float seconds;
    public int minutes;
    public static bool completion;
    public static bool failure;
    bool coinsPending;
    public int coins;


    public static GameManager Instance;
    /// <summary>
    /// AD_Bool1 gates the pause interstitial and the large banner at completion, and HeyzapFirst
    /// clears it, so after one pause neither comes again this load; AD_Bool2 gates the fail-screen
    /// ads and UnityFirst clears it.
    /// </summary>
    public bool AD_Bool1, AD_Bool2;
    bool completionPending;
    /// <summary>
    /// Records that the pause menu was opened, so leaving through Home logs a LevelQuit event.
    /// </summary>
    bool once;

    // Use this for initialization
    void Start()
    {
        completionPending = true;

        Admob.Instance().loadInterstitial();
        Admob.Instance().removeBanner("defaultBanner");
        // ADSUNLOCK equal to 1 stops every banner and interstitial this class shows; any other
        // value, including the unset 0, keeps ads on.
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(AdSize.Banner, AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
        }



        // In level1 both bikes start kinematic and the timer starts paused, with the instruction
        // panel up and objsToFalse hidden, until OnOkClicked releases the selected bike.
        if (Application.loadedLevelName == "level1")
        {
            print("YOLO");
            GameObject.Find("rigid_bike").GetComponent<Rigidbody>().isKinematic = true;
            GameObject.Find("rigid_bike_fullSusp").GetComponent<Rigidbody>().isKinematic = true;
            instructionPanel.SetActive(true);
            pauseTrue = true;
            foreach (var item in objsToFalse)
            {
                item.SetActive(false);
            }
        }

        else
        {
            pauseTrue = false;
        }
        Instance = this;
        coinsPending = true;
        completion = false;
        failure = false;
        failed = false;
        // Pause, fail and completion leave timeScale at 0.0001, and Time.timeScale carries into
        // the next loaded scene, so it is reset here.
        Time.timeScale = 1;

        AD_Bool1 = true;
        AD_Bool2 = true;

        failTimer = false;

    }

    // Update is called once per frame
    void Update()
    {
        ///////LEVEL COMPLETED////////
        if (completion && completionPending)
        {
            // completionPending makes this block run once, so LevelComplete is scheduled once and not
            // every frame.
            Invoke("LevelComplete", 5);
            if (coinsPending)
            {
                // Coins are added once per level: a stored 1000 becomes 1250, and coinsPending
                // stops a repeat.
                coins = PlayerPrefs.GetInt("Coins");
                coins = coins + 250;
                PlayerPrefs.SetInt("Coins", coins);
                coinsPending = false;
            }
            completionPending = false;
        }
        //////////LEVEL FAILED//////////
        if (failure)
        {
            // This block runs every frame while failure stays set; AD_Bool2 limits the ad attempt
            // to the first such frame.
            if (AD_Bool2 && PlayerPrefs.GetInt("ADSUNLOCK") != 1)
            {
                Admob.Instance().removeBanner("defaultBanner");
                Admob.Instance().showBannerRelative(new AdSize(660, 120), AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
                UnityFirst();
            }


            levelFailMenu.SetActive(true);
            // LF lets the fail event go out once; Home and Restart reset it to 0.
            if (PlayerPrefs.GetInt("LF") == 0)
            {
                AnalyticsEvent.LevelFail(levelSelection.lvl);
                PlayerPrefs.SetInt("LF", 1);
            }

            // A near-zero timeScale almost stops physics and the Time.deltaTime-driven countdown
            // while the menu is up.
            Time.timeScale = 0.0001f;

        }

        ///////TIMER//////////
        if (!pauseTrue)
        {
            // The countdown is held as minutes plus seconds. When seconds reach 0 they wrap
            // to 60 and one minute is taken off. When minutes drop below 0 both are clamped to 0
            // and the level fails.
            if (seconds > 0)
            {
                seconds -= Time.deltaTime;

            }
            // Example: minutes 1, seconds 0.01 and delta 0.02 give seconds -0.01, which wraps to
            // 60 with minutes 0; the next wrap makes minutes -1, which is clamped to 0 with
            // failTimer set.
            if (seconds <= 0)
            {
                seconds = 60f;
                minutes -= 1;
            }
            if (minutes < 0)
            {
                minutes = 0;
                seconds = 0;
                failTimer = true;
            }
            timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);


        }
        // A timeout fails the level only while it is not completed, so running out during the
        // five-second wait before LevelComplete does not also open the fail menu.
        if (failTimer && !completion)
        {
            if (AD_Bool2 && PlayerPrefs.GetInt("ADSUNLOCK") != 1)
            {
                Admob.Instance().removeBanner("defaultBanner");
                Admob.Instance().showBannerRelative(new AdSize(660, 120), AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
                UnityFirst();
            }


            levelFailMenu.SetActive(true);
            Time.timeScale = 0.0001f;

        }
    }

    /// <summary>
    /// Acts only in level1: it unfreezes just the bike that PlayerPrefs "Player" selects, restores
    /// objsToFalse and starts the timer.
    /// </summary>
    public void OnOkClicked()
    {
        if (Application.loadedLevelName == "level1")
        {
            if (PlayerPrefs.GetInt("Player") == 0)
            {
                GameObject.Find("rigid_bike_fullSusp").GetComponent<Rigidbody>().isKinematic = false;
            }
            if (PlayerPrefs.GetInt("Player") == 1)
            {
                GameObject.Find("rigid_bike").GetComponent<Rigidbody>().isKinematic = false;
            }
            instructionPanel.SetActive(false);
            foreach (var item in objsToFalse)
            {
                item.SetActive(true);
            }
            pauseTrue = false;
        }
    }

    /// <summary>
    /// Freezes the selected bike and pauses the countdown without changing timeScale;
    /// OnTiltSelected or OnButtonsSelected undo both.
    /// </summary>
    public void OnSettingsClicked()
    {
        settingsPanel.SetActive(true);

        if (PlayerPrefs.GetInt("Player") == 0)
        {
            GameObject.Find("rigid_bike_fullSusp").GetComponent<Rigidbody>().isKinematic = true;
        }
        if (PlayerPrefs.GetInt("Player") == 1)
        {
            GameObject.Find("rigid_bike").GetComponent<Rigidbody>().isKinematic = true;
        }
        pauseTrue = true;
    }

    /// <summary>
    /// Stores Controls 0 for tilt (OnButtonsSelected stores 1), closes settings and resumes the
    /// timer and the bike.
    /// </summary>
    public void OnTiltSelected()
    {
        PlayerPrefs.SetInt("Controls", 0);
        settingsPanel.SetActive(false);
        pauseTrue = false;
        if (PlayerPrefs.GetInt("Player") == 0)
        {
            GameObject.Find("rigid_bike_fullSusp").GetComponent<Rigidbody>().isKinematic = false;
        }
        if (PlayerPrefs.GetInt("Player") == 1)
        {
            GameObject.Find("rigid_bike").GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    public void OnButtonsSelected()
    {
        PlayerPrefs.SetInt("Controls", 1);
        settingsPanel.SetActive(false);
        pauseTrue = false;
        if (PlayerPrefs.GetInt("Player") == 0)
        {
            GameObject.Find("rigid_bike_fullSusp").GetComponent<Rigidbody>().isKinematic = false;
        }
        if (PlayerPrefs.GetInt("Player") == 1)
        {
            GameObject.Find("rigid_bike").GetComponent<Rigidbody>().isKinematic = false;
        }
    }


    ////// PAUSE, RESUME, NEXT ////////
    public void OnPauseClick()
    {
        Admob.Instance().removeBanner("defaultBanner");
        // The interstitial and the large banner come only on the first pause after a load; later
        // pauses just remove the banner.
        if (AD_Bool1 && PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            HeyzapFirst();
            Admob.Instance().showBannerRelative(new AdSize(660, 120), AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
        }
        pauseTrue = true;
        Time.timeScale = 0.0001f;
        pauseMenu.SetActive(true);
        once = true;

    }
    public void OnResumeClick()
    {
        // Swaps the large pause banner back to the standard bottom banner before normal time
        // resumes.
        Admob.Instance().removeBanner("defaultBanner");
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(AdSize.Banner, AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
        }
        pauseTrue = false;
        Time.timeScale = 1;
        pauseMenu.SetActive(false);

    }
    public void OnHomeClick()
    {
        Admob.Instance().removeBanner("defaultBanner");
        // MainMenu.loadingOn is static, so it survives the scene change and makes the Main scene
        // show its loading screen and interstitial.
        MainMenu.loadingOn = true;
        PlayerPrefs.SetInt("LF", 0);
        PlayerPrefs.SetInt("CF", 0);
        if (once)
        {
            AnalyticsEvent.LevelQuit(levelSelection.lvl);
            once = false;
        }
        SceneManager.LoadScene("Main");
    }
    public void OnRestartClick()
    {
        PlayerPrefs.SetInt("LF", 0);
        PlayerPrefs.SetInt("CF", 0);
        // Reloading the current level runs Start again, which resets the static flags and the
        // timer.
        Application.LoadLevel(Application.loadedLevel);
        Time.timeScale = 1;
    }
    public void OnNextClick()
    {
        // menu_Clicked makes levelSelection's Update show its loading screen once after this scene
        // change.
        levelSelection.menu_Clicked = true;
        MainMenu.loadingOn = true;
        PlayerPrefs.SetInt("CF", 0);
        SceneManager.LoadScene("LevelSelection");
    }
    /// <summary>
    /// Called by Invoke five seconds after completion is seen; the large banner shows only if no
    /// pause used up AD_Bool1.
    /// </summary>
    void LevelComplete()
    {
        levelCompleteMenu.SetActive(true);

        Admob.Instance().removeBanner("defaultBanner");
        if (AD_Bool1 && PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(new AdSize(660, 120), AdPosition.BOTTOM_CENTER, 0, "defaultBanner");

        }

        Time.timeScale = 0.0001f;

    }
    ////////////RESPAWN/////////
    public void RESpawn()
    {

        // Moves the selected bike to both the position and the rotation of the last checkpoint
        // Transform that IncrementedIndex recorded.
        if (PlayerPrefs.GetInt("Player") == 0)
        {
            GameObject.Find("rigid_bike_fullSusp").GetComponent<Transform>().position = FindObjectOfType<IncrementedIndex>().playerpos.position;

            GameObject.Find("rigid_bike_fullSusp").GetComponent<Transform>().rotation = FindObjectOfType<IncrementedIndex>().playerpos.rotation;
            // The bike is held kinematic briefly so leftover velocity does not carry over.
            // Coroutine ReleaseBike releases it after 0.5 s.
            GameObject.Find("rigid_bike_fullSusp").GetComponent<Rigidbody>().isKinematic = true;
            StartCoroutine(ReleaseBike());
        }
        if (PlayerPrefs.GetInt("Player") == 1)
        {
            GameObject.Find("rigid_bike").GetComponent<Transform>().position = FindObjectOfType<IncrementedIndex>().playerpos.position;
            GameObject.Find("rigid_bike").GetComponent<Transform>().rotation = FindObjectOfType<IncrementedIndex>().playerpos.rotation;
            GameObject.Find("rigid_bike").GetComponent<Rigidbody>().isKinematic = true;
            StartCoroutine(ReleaseBike());
        }

    }

    IEnumerator ReleaseBike()
    {
        // WaitForSeconds counts scaled time, so at timeScale 1 this is half a second.
        yield return new WaitForSeconds(0.5f);

        if (PlayerPrefs.GetInt("Player") == 0)
        {
            GameObject.Find("rigid_bike_fullSusp").GetComponent<Rigidbody>().isKinematic = false;
        }
        if (PlayerPrefs.GetInt("Player") == 1)
        {
            GameObject.Find("rigid_bike").GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    //////////////////ADS//////////////////////////////

    void UnityFirst()
    {
        // Tries Unity Ads, then Heyzap, then AdMob, and shows the first that is ready; every
        // branch clears AD_Bool2, so a failed attempt is not retried this load.
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
            AD_Bool2 = false;
        }

        else if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
            AD_Bool2 = false;
        }
        else if (Admob.Instance().isInterstitialReady())
        {
            Admob.Instance().showInterstitial();
            AD_Bool2 = false;
        }
        else
        {
            AD_Bool2 = false;
        }
    }

    void HeyzapFirst()
    {
        // Uses the same fallback as UnityFirst but tries Heyzap first; every branch clears
        // AD_Bool1.
        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
            AD_Bool1 = false;
        }

        else if (Advertisement.IsReady())
        {
            Advertisement.Show();
            AD_Bool1 = false;
        }
        else if (Admob.Instance().isInterstitialReady())
        {
            Admob.Instance().showInterstitial();
            AD_Bool1 = false;
        }
        else
        {

            AD_Bool1 = false;
        }

    }
}
