/*
 * Sits on a reward's UI picture: once launched it flies from the popup to its target on the map
 * as a map event; on arrival the target building takes the reward (it reads its state and reward
 * levels again), the picture is gone and the event ends.
 */
using System.Collections;
using UnityEngine;

public class UIToMapFlyer : MonoBehaviour
{
    public Transform target;
    public float FlyTime = 1f;

    /// <summary>
    /// Queues the flight; it starts when the map events before it have ended.
    /// </summary>
    public void AddLaunchEvent()
    {
        MapEventAssistant.main.AddEvent(MapEventNames.GoToBuilding, Launch);
    }

    void Launch()
    {
        StartCoroutine(Fly());
    }

    IEnumerator Fly()
    {
        Vector3 start = transform.position;
        float timer = 0f;
        while (timer < 1f)
        {
            timer = Mathf.Min(1f, timer + Time.deltaTime / FlyTime);
            transform.position = Vector3.Lerp(start, target.position, timer);
            yield return null;
        }
        Building building = target.GetComponent<Building>();
        if (building)
            building.Initialize(false);
        Destroy(gameObject);
        MapEventAssistant.main.RemoveEvent(MapEventNames.GoToBuilding);
    }
}
