/*
 * A trail on a flying object, launched for the flight's time; nothing is drawn here.
 */
using UnityEngine;

public class FlyParticleBase : MonoBehaviour
{
    /// <summary>
    /// Launches the trails the object holds.
    /// </summary>
    public static void CreateAndLaunch(GameObject obj, float time)
    {
        foreach (FlyParticleBase particle in obj.GetComponentsInChildren<FlyParticleBase>())
            particle.Launch(time);
    }

    /// <summary>
    /// Launches the object's trail of that kind, adding one when it has none.
    /// </summary>
    public static void CreateAndLaunch<T>(GameObject obj, float time) where T : FlyParticleBase
    {
        T particle = obj.GetComponent<T>() ?? obj.AddComponent<T>();
        particle.Launch(time);
    }

    public virtual void Launch(float time)
    {
    }
}
