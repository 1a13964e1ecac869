/*
 * An effect on a chip that a mix of two chips launches by its key: it shows its object for the
 * effect's time.
 */
using UnityEngine;

public class MixEffect : MonoBehaviour
{
    public string key;
    public GameObject effect;
    public float time = 1f;

    public void Launch()
    {
        if (!effect)
            return;
        effect.SetActive(true);
        Invoke("Hide", time);
    }

    void Hide()
    {
        effect.SetActive(false);
    }
}
