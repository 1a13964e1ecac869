/*
 * Picks a random speed and start offset for the sibling AnimationSpeed in Awake, which runs before
 * that component's Start applies them.
 */
using UnityEngine;
[RequireComponent(typeof(AnimationSpeed))]
public class AnimationSpeedRandom : MonoBehaviour
{

    public float SpeedFrom;
    public float DelayFrom;

    public float SpeedTo = 1;
    public float DelayTo = 1;

    private void Awake()
    {
        AnimationSpeed s = GetComponent<AnimationSpeed>();

        s.speed = UnityEngine.Random.Range(SpeedFrom, SpeedTo);
        s.offset = UnityEngine.Random.Range(DelayFrom, DelayTo);
    }

}
