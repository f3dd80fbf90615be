/*
 * Reveals one checkpoint at a time: only the checkpoint at the shared static index is visible and
 * can be triggered, and IncrementedIndex raises that index when the bike enters a collider tagged
 * "CheckPoints". Once the index passes the last checkpoint, the parking slot is shown and this
 * object switches itself off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Heyzap;
using admob;

public class CheckPointList: MonoBehaviour
{
    public GameObject[] CheckPoints;
    public static int checkPointsIndex;
    public GameObject parkingSlot;

    // Use this for initialization
    void Start()
    {
        parkingSlot.SetActive(false);
        checkPointsIndex = 0;
        foreach (var item in CheckPoints)
        {
            item.GetComponent<MeshRenderer>().enabled = false;
            item.GetComponent<BoxCollider>().enabled = false;
        }
        CheckPoints[checkPointsIndex].GetComponent<MeshRenderer>().enabled = true;
        CheckPoints[checkPointsIndex].GetComponent<BoxCollider>().enabled = true;
    }

    // Update is called once per frame
    void Update()
    {


        // With 3 checkpoints the slot appears when the index reaches 3, and the slot check below
        // then skips the indexing that would read past the array.
        if (checkPointsIndex > CheckPoints.Length - 1)
        {
            parkingSlot.SetActive(true);
        }


        if (parkingSlot.activeSelf)
        {
            gameObject.SetActive(false);
        }
        if (!parkingSlot.activeSelf)
        {
            foreach (var item in CheckPoints)
            {
                item.GetComponent<MeshRenderer>().enabled = false;
                item.GetComponent<BoxCollider>().enabled = false;
            }
            CheckPoints[checkPointsIndex].GetComponent<MeshRenderer>().enabled = true;
            CheckPoints[checkPointsIndex].GetComponent<BoxCollider>().enabled = true;
        }


    }
}
