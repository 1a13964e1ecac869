/*
 * Plays the activation clip at once and queues the flashing clip after it; SlotTeleport reads
 * FadeDuration as the move timing.
 */
using UnityEngine;

public class TeleportSubObject : MonoBehaviour {

    Animation anim;
    public float FadeDuration = 0.05f;
    // Use this for initialization
    void Start () {
        anim = GetComponent<Animation>();
    }

    public void AnimateTeleport()
    {
        anim.PlayQueued("TeleportActivateSimple", QueueMode.PlayNow);
        anim.PlayQueued("TeleportFlashing", QueueMode.CompleteOthers);
    }
}
