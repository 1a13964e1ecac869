/*
 * The stars of a level button: one a stage of the level passed, as the profile remembers it.
 */
using UnityEngine;

public class ScoreStarFromMemory : MonoBehaviour
{
    public int level;

    void OnEnable()
    {
        Refresh();
    }

    void Start()
    {
        Refresh();
    }

    void Refresh()
    {
        LevelInfo info;
        int stage = ProfileAssistant.main.local_profile.levels.container.TryGetValue(level, out info) ? info.Stage : 0;
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i < stage);
    }
}
