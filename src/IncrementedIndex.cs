using UnityEngine;

/// <summary>
/// Sits on the bike. It counts checkpoint triggers and remembers the latest one as the respawn
/// point.
/// </summary>
public class IncrementedIndex : MonoBehaviour
{
    public Transform playerpos;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "CheckPoints")
        {
            // Each trigger entry advances the index. Only the current checkpoint has its collider
            // enabled, so triggers come in order.
            CheckPointList.checkPointsIndex++;
            playerpos = col.gameObject.GetComponent<Transform>();
        }


    }
}
