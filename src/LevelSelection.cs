/*
 * Runs the level-selection scene. Picking a level shows a loading screen and, with ads on, an
 * interstitial plus a top-left medium-rectangle banner, then loads that level five seconds later.
 * Arriving from a finished level through the static menu_Clicked flag shows the same loading
 * screen once, and FalseNow hides it after five seconds. The chosen number is kept in the static
 * lvl for GameManager's analytics events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Heyzap;
using admob;

public class levelSelection : MonoBehaviour
{
    public static bool menu_Clicked = false;
    public GameObject lvl_Sel_Back, loading_Screen;
    public GameObject[] objsToFalse;
    bool once;
    public static int lvl;


    // Use this for initialization
    void Start()
    {
        Admob.Instance().removeBanner("defaultBanner");
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(new AdSize(660, 120), AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
        }
        // A finished level leaves timeScale at 0.0001, which would stretch the five-second Invoke
        // and wait, so time is reset here.
        Time.timeScale = 1;
        once = true;
    }

    // Update is called once per frame

    void Update()
    {
        // once and the cleared menu_Clicked keep this to a single pass per arrival.
        if (menu_Clicked && once)
        {
            loading_Screen.SetActive(true);
            Admob.Instance().removeBanner("defaultBanner");
            if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
            {
                Admob.Instance().showInterstitial();
                Admob.Instance().showBannerRelative(AdSize.MediumRectangle, AdPosition.TOP_LEFT, 0, "defaultBanner");
            }

            Invoke("FalseNow", 5);
            once = false;
            menu_Clicked = false;



        }
    }

    public void FalseNow()
    {
        Admob.Instance().removeBanner("defaultBanner");
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showBannerRelative(new AdSize(660, 120), AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
        }
        loading_Screen.SetActive(false);
        menu_Clicked = false;
    }
    public void OnLevelSelBackClicked()
    {
        SceneManager.LoadScene("BikeSelection");
    }

    public void SelectLevel(int lvlNumber)
    {

        // The coroutine only waits at first, so the analytics and prefs below run at once.
        StartCoroutine(load(lvlNumber));
        loading_Screen.SetActive(true);
        Admob.Instance().removeBanner("defaultBanner");
        if (PlayerPrefs.GetInt("ADSUNLOCK") != 1)
        {
            Admob.Instance().showInterstitial();
            Admob.Instance().showBannerRelative(AdSize.MediumRectangle, AdPosition.TOP_LEFT, 0, "defaultBanner");
        }
        PlayerPrefs.SetInt("levelNumber", lvlNumber);
        lvl = lvlNumber;
        Debug.Log(lvl + "sssssddddddddddddddd");
        AnalyticsEvent.LevelStart(lvl);

    }

    IEnumerator load(int lvlNo)
    {

        yield return new WaitForSeconds(5);
        // Scene names are one-based: lvlNumber 0 loads "level1" and 4 loads "level5".
        Application.LoadLevel("level" + (lvlNo + 1));
        yield return null;
    }

}
