/*
 * When enabled, looks up the SugarChip prefab named by the level's quest and, if found, shows its
 * target sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestIconSetter : MonoBehaviour
{
    void OnEnable()
    {
        SugarChip sugarPrefab = ContentAssistant.main.GetPrefab<SugarChip>(LevelProfile.main.questName);
        if (sugarPrefab)
        {
            var image = GetComponent<Image>();
            image.sprite = sugarPrefab.TargetSprite;
        }
    }
}
