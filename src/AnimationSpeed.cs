/*
 * Start sets the default clip's speed and starts it at offset times its length, e.g. 0.5 of a 2 s
 * clip is 1 s. With realTimeScale, Update advances the clip by unscaled time so it plays even at a
 * time scale of 0.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationSpeed : MonoBehaviour
{
    public float speed = 1;
    public float offset = 0;
    public bool realTimeScale;

    private Animation anim;
    private string state;

    private void Start()
    {
        anim = GetComponent<Animation>();
        state = anim.clip.name;
        anim[state].speed = speed;
        anim[state].time = offset * anim[state].length;
    }

    private void Update()
    {
        if (!realTimeScale)
            return;

        anim.enabled = true;
        anim[state].time += Time.unscaledDeltaTime * speed;
        anim.Sample();
        anim.enabled = false;
    }
}
