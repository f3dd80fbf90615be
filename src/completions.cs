/*
 * Handles trigger hits on this object. A Success hit ends the level: it may show one interstitial
 * ad, writes unlock and analytics values to PlayerPrefs, switches from the main camera to the
 * finish camera, shows the flares and hides the listed buttons. A CheckPoints hit plays a sound. A
 * FallObject hit respawns the player through GameManager and counts falls. Other code sees the
 * results only through GameManager's static flags and the PlayerPrefs keys.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Heyzap;

public class completions : MonoBehaviour
{
    public AudioSource checkSound;
    public GameObject flares;
    public GameObject mainCam;
    public GameObject finishCamera;
    public GameObject[] buttonsFalse;

    /// <summary>
    /// Counts FallObject hits for this component's lifetime and is never reset here.
    /// </summary>
    int counter;

    /// <summary>
    /// Stays true until an ad has actually been shown, so this component shows at most one ad.
    /// </summary>
    bool adPending;
    // Use this for initialization
    void Start()
    {
        adPending = true;
        // The finish camera and flares start hidden and are turned on only by a Success hit.
        finishCamera.SetActive(false);
        flares.SetActive(false);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Success")
        {
			// The ad is skipped when ADSUNLOCK is 1 or after an ad has shown; unlocking and
			// analytics run on every completion.
			if (adPending && PlayerPrefs.GetInt ("ADSUNLOCK") != 1)
			{
				HeyzapFirst();
			}
			RecordCompletion ();

            GameManager.completion = true;
            flares.SetActive(true);
            mainCam.SetActive(false);
            finishCamera.SetActive(true);

            // Every entry must be assigned, because SetActive on a missing reference throws and
            // stops the loop partway.
            foreach (GameObject go in buttonsFalse)
            {
                go.SetActive(false);
            }
        }
        // Each tag is checked in a separate if, but a collider has one tag, so at most one branch
        // runs per hit.
        if (col.gameObject.tag == "CheckPoints")
        {
            checkSound.Play();
        }

        if (col.gameObject.tag == "FallObject")
        {
            // Respawn happens on every fall, including falls after the third.
            GameManager.Instance.RESpawn();
            counter = counter + 1;
            // Hits one and two only respawn, hit three also sets failure, and hit four makes
            // counter 4, so failure is not set again.
            if (counter == 3)
            {
                GameManager.failure = true;
            }
        }
    }

    /// <summary>
    /// Tries the ad networks in order and shows only the first one ready. adPending is cleared only
    /// when an ad shows, so if none is ready, the next Success trigger tries again.
    /// </summary>
    void HeyzapFirst()
    {
        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
            adPending = false;
        }
        else if (Advertisement.IsReady())
        {
            Advertisement.Show();
            adPending = false;
        }
		else if (admob.Admob.Instance().isInterstitialReady())
		{
			admob.Admob.Instance().showInterstitial();
			adPending = false;
		}
    }

    void RecordCompletion()
    {
        // A missing levelNumber key reads as 0, so this branch runs when no level was stored. Each
        // level n writes Unlocklevel(n+2) = n+2; for example, levelNumber 5 writes Unlocklevel7 =
        // 7.
        if (PlayerPrefs.GetInt("levelNumber") == 0)
        {
            PlayerPrefs.SetInt("Unlocklevel2", 2);
            Debug.Log(PlayerPrefs.GetInt("levelNumber"));
            // Levels 0 and 1 share the LC flag, so together they send at most one LevelComplete
            // event while LC stays 1.
            if (PlayerPrefs.GetInt("LC") == 0)
            {
                UnityEngine.Analytics.AnalyticsEvent.LevelComplete(levelSelection.lvl);
                PlayerPrefs.SetInt("LC", 1);
            }
        }
      
        if (PlayerPrefs.GetInt("levelNumber") == 1)
        {
            PlayerPrefs.SetInt("Unlocklevel3", 3);
            if (PlayerPrefs.GetInt("LC") == 0)
            {
                UnityEngine.Analytics.AnalyticsEvent.LevelComplete(levelSelection.lvl);
                PlayerPrefs.SetInt("LC", 1);
            }
        }
        // Level 2 sends LevelComplete on every completion, without checking LC.
        if (PlayerPrefs.GetInt("levelNumber") == 2)
        {
            PlayerPrefs.SetInt("Unlocklevel4", 4);
            UnityEngine.Analytics.AnalyticsEvent.LevelComplete(levelSelection.lvl);
        }
        // From here on, levels only unlock the next level and send no analytics.
        if (PlayerPrefs.GetInt("levelNumber") == 3)
        {
            PlayerPrefs.SetInt("Unlocklevel5", 5);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 4)
        {
            PlayerPrefs.SetInt("Unlocklevel6", 6);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 5)
        {
            PlayerPrefs.SetInt("Unlocklevel7", 7);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 6)
        {
            PlayerPrefs.SetInt("Unlocklevel8", 8);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 7)
        {
            PlayerPrefs.SetInt("Unlocklevel9", 9);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 8)
        {
            PlayerPrefs.SetInt("Unlocklevel10", 10);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 9)
        {
            PlayerPrefs.SetInt("Unlocklevel11", 11);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 10)
        {
            PlayerPrefs.SetInt("Unlocklevel12", 12);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 11)
        {
            PlayerPrefs.SetInt("Unlocklevel13", 13);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 12)
        {
            PlayerPrefs.SetInt("Unlocklevel14", 14);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 13)
        {
            PlayerPrefs.SetInt("Unlocklevel15", 15);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 14)
        {
            PlayerPrefs.SetInt("Unlocklevel16", 16);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 15)
        {
            PlayerPrefs.SetInt("Unlocklevel17", 17);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 16)
        {
            PlayerPrefs.SetInt("Unlocklevel18", 18);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 17)
        {
            PlayerPrefs.SetInt("Unlocklevel19", 19);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 18)
        {
            PlayerPrefs.SetInt("Unlocklevel20", 20);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 19)
        {
            PlayerPrefs.SetInt("Unlocklevel21", 21);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 20)
        {
            PlayerPrefs.SetInt("Unlocklevel22", 22);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 21)
        {
            PlayerPrefs.SetInt("Unlocklevel23", 23);
        }
        if (PlayerPrefs.GetInt("levelNumber") == 22)
        {
            PlayerPrefs.SetInt("Unlocklevel24", 24);
        }
        // A levelNumber above 23 or below 0 matches no branch, so nothing is written.
        if (PlayerPrefs.GetInt("levelNumber") == 23)
        {
            PlayerPrefs.SetInt("Unlocklevel25", 25);
        }
    }
}
