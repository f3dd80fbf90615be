/*
 * Runs the main menu: restores volume from PlayerPrefs, shows or hides ads by ADSUNLOCK, and
 * handles play, quit, settings and store links. Update copies the volume scrollbar into the
 * AudioListener and PlayerPrefs every frame, opens the quit panel on Escape, and shows the label
 * for the stored control scheme. When GameManager sets the static loadingOn before loading this
 * scene, Update shows the loading screen and an interstitial, and the load coroutine hides it five
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.Analytics;
using admob;
using Heyzap;

public class MainMenu : MonoBehaviour
{
    public GameObject play, noAds, moregames, privacy, awards, inviteFriends, leaderBoard, settings,
                      rateUs, settings_Panel, settingsBack, mainMenuPanel, loading_Screen, quit_Panel;
    public bool exit;
    public GameObject tiltText, buttonText;
    public static bool loadingOn = false, menuClicked;
    public Scrollbar soundVAlue;
    public float vol;


    // Use this for initialization

    void Start()
    {
        // Each start sets levelSelection.lvl to 15 and reports quit, complete, fail and start
        // events for that level.
        levelSelection.lvl = 15;
        AnalyticsEvent.LevelQuit(levelSelection.lvl);
        AnalyticsEvent.LevelComplete(levelSelection.lvl);
        AnalyticsEvent.LevelFail(levelSelection.lvl);
        AnalyticsEvent.LevelStart(levelSelection.lvl);


        // gameload persists in PlayerPrefs, so GameStart is sent only on the first menu start
        // until the prefs are cleared.
        if (PlayerPrefs.GetInt("gameload") == 0)
        {
            AnalyticsEvent.GameStart();
            PlayerPrefs.SetInt("gameload", 1);
        }

        Admob.Instance().removeBanner("defaultBanner");
        if (PlayerPrefs.GetInt("ADSUNLOCK") == 1)
        {
            noAds.SetActive(false);
        }

        // Without a saved value, the listener starts at full volume and the scrollbar keeps its
        // scene value, which Update then applies.
        if (PlayerPrefs.HasKey("VolumeVal"))
        {
            AudioListener.volume = PlayerPrefs.GetFloat("VolumeVal");
            soundVAlue.value = PlayerPrefs.GetFloat("VolumeVal");
        }
        else
        {
            AudioListener.volume = 1;
        }


        Time.timeScale = 1;
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(AdSize.MediumRectangle, AdPosition.BOTTOM_RIGHT, 0, "defaultBanner");
        }

        loading_Screen.SetActive(false);
        exit = true;

    }


    // Update is called once per frame
    void Update()
    {
        AudioListener.volume = soundVAlue.value;

        PlayerPrefs.SetFloat("VolumeVal", soundVAlue.value);

        // exit is false while settings are open, so Escape opens the quit panel only from the main
        // panel; OnNoClicked puts the banner back.
        if (Input.GetKey(KeyCode.Escape) && exit)
        {
            quit_Panel.SetActive(true);
            Admob.Instance().removeBanner("defaultBanner");
        }


        // loadingOn is set by GameManager Home/Next before loading this scene. It is cleared once
        // load() starts, so the interstitial and the 5-second loading screen come once.
        if (loadingOn)
        {
            Admob.Instance().removeBanner("defaultBanner");
            loading_Screen.SetActive(true);

            if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
            {
                Admob.Instance().showInterstitial();

            }
            StartCoroutine(load());
            loadingOn = false;

        }

        // Controls 0 shows the tilt label and 1 the button label; any other value leaves both as
        // they were.
        if (PlayerPrefs.GetInt("Controls") == 0)
        {
            tiltText.SetActive(true);
            buttonText.SetActive(false);
        }
        if (PlayerPrefs.GetInt("Controls") == 1)
        {
            buttonText.SetActive(true);
            tiltText.SetActive(false);
        }

        vol = PlayerPrefs.GetFloat("VolumeVal");



    }

    IEnumerator load()
    {
        // A level may hand over timeScale at 0.0001, which would make this five-second wait far
        // longer, so time is reset first.
        Time.timeScale = 1;
        yield return new WaitForSeconds(5);
        loading_Screen.SetActive(false);

        Admob.Instance().removeBanner("defaultBanner");
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(AdSize.MediumRectangle, AdPosition.BOTTOM_RIGHT, 0, "defaultBanner");
        }

        loadingOn = false;

    }

    ///////SELECT PLAYER////////////////////// 

    public void OnPlayClicked()
    {
        Admob.Instance().removeBanner("defaultBanner");
        SceneManager.LoadScene("BikeSelection");
    }

    public void OnNoClicked()
    {
        quit_Panel.SetActive(false);
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(AdSize.MediumRectangle, AdPosition.BOTTOM_RIGHT, 0, "defaultBanner");
        }

    }

    public void OnYesClicked()
    {
        Application.Quit();
    }

    public void OnMoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.tankgame");
    }

    public void OnPrivacyClicked()
    {
        Application.OpenURL("https://studio.example/p/blog-page.html");
    }

    public void OnSettingsClicked()
    {
        Admob.Instance().removeBanner("defaultBanner");
        // Clearing exit stops Escape from opening the quit panel over settings until
        // OnSettingsBack sets it again.
        exit = false;
        settings_Panel.SetActive(true);
        mainMenuPanel.SetActive(false);
    }


    /// <summary>
    /// Only stores the choice; Update switches the tilt and button labels from it on the next
    /// frame.
    /// </summary>
    public void OnTiltSelected()
    {
        PlayerPrefs.SetInt("Controls", 0);
    }

    public void OnButtonsSelected()
    {
        PlayerPrefs.SetInt("Controls", 1);
    }

    public void OnSettingsBack()
    {
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(AdSize.MediumRectangle, AdPosition.BOTTOM_RIGHT, 0, "defaultBanner");
        }

        exit = true;
        settings_Panel.SetActive(false);
        mainMenuPanel.SetActive(true);
    }

    public void OnRateUsClicked()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.tankgame");
    }
}
