/*
 * Shows a temporary animated marker at a map position. The static entry point starts a MEC
 * coroutine that fetches the effect by name, places it and plays its show clip. After the given
 * duration it plays the hide clip and destroys the object once that clip has finished.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class TaskEffect : MonoBehaviour
{

    public void MovingFinished()
    {
        gameObject.SetActive(false);
    }

    public static void ShowMapEffect(Vector3 pos, float duration)
    {
        Timing.RunCoroutine(ShowAndHideRoutine(pos, duration));
    }

    private static IEnumerator<float> ShowAndHideRoutine(Vector3 pos, float duration)
    {
        var effect = ContentAssistant.main.GetItem<TaskEffect> ("EffectForMap");
        effect.gameObject.SetActive(true);
        effect.transform.position = pos;
        var animation = effect.GetComponent<Animation>();
        animation.Play("TaskEffectShow");

        yield return Timing.WaitForSeconds(duration);

        animation.Play("TaskEffectHide");
        // Polls once per frame until the hide clip stops, so the object is not destroyed partway
        // through the animation.
        while (animation.isPlaying)
        {
            yield return 0;
        }

        Object.Destroy(effect.gameObject);
    }
}
