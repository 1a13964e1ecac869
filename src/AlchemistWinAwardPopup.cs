/*
 * Fills the level-win popup with collected resources, the quest reward and seed coins, then flies
 * a bonus bottle into the coin counter. UpdateContent builds each section from SessionAssistant's
 * building inventory, marks the bottles against the level's stage and clones the bottle for that
 * stage. LaunchBottleToGold multiplies the seed total by the stage multiplier (once for a session
 * inventory), waits for other UI animations, moves the clone onto the coin image and writes the new
 * total into the counter.
 */
using System.Collections.Generic;
using Berry.Utils;
using MEC;
using TMPro;
using UnityEngine;

public class AlchemistWinAwardPopup : WinAwardPopup
{
    /// <summary>
    /// The session inventory whose coins the bottle has multiplied.
    /// </summary>
    InventoryContainer mMultipliedInventory;

    public override void UpdateContent()
    {
        Transform itemsTransform = transform.FindDeepChild("Items", false);
        if (!itemsTransform)
        {
            return;
        }

        Transform goldAndObjectTransform = itemsTransform.FindDeepChild("GoldAndObject", true);
        Transform resourceTransform = itemsTransform.FindDeepChild("Resources", true);

        InventoryContainer inventory = SessionAssistant.main.buildingInventory;
        RewardPrefabInfo rewardInfo = SessionAssistant.main.collectedReward;

        resourceTransform.gameObject.SetActive(inventory["wood"] > 0 || inventory["mana"] > 0 || inventory["gem"] > 0);

        foreach (Transform child in resourceTransform)
        {
            // Each child's lowercased name is the inventory key, so a child named Wood reads
            // inventory["wood"]; empty entries stay hidden.
            int amount = inventory[child.name.ToLower()];

            child.gameObject.SetActive(amount > 0);

            if (amount > 0)
            {
                TextMeshProUGUI label = child.GetComponentInChildren<TextMeshProUGUI>();
                label.text = amount.ToString();
            }
        }

        Transform questObjectTransform = goldAndObjectTransform.FindDeepChild("QuestObject", true);

        if (questObjectTransform)
        {
            questObjectTransform.gameObject.SetActive(rewardInfo != null);

            Transform questContainerTransform = questObjectTransform.Find("QuestContainer");

            if (questContainerTransform && rewardInfo != null)
            {
                foreach (Transform quest in questContainerTransform)
                {
                    // Removes the reward left by an earlier run so only one instance remains.
                    Destroy(quest.gameObject);
                }

                RectTransform prefab = rewardInfo.Prefab.GetComponent<RewardPrefab>().UIPrefab;
                Vector3 scale = prefab.transform.localScale;
                RectTransform instance = Instantiate(prefab, questContainerTransform);
                // Resets scale, rotation and offsets so the instance keeps the prefab's own scale
                // and stretches to fill the container's anchors.
                instance.localScale = scale;
                instance.localRotation = Quaternion.identity;
                instance.offsetMin = Vector2.zero;
                instance.offsetMax = Vector2.zero;

                RewardAnimator animator = instance.GetComponent<RewardAnimator>();
                if (animator)
                {
                    animator.PlayIdleAnimation();
                }
            }
        }

        Transform coinsTransform = goldAndObjectTransform.FindDeepChild("Coins", true);
        Transform imageTransform = null;
        CounterIncrementer counterComponent = null;
        int seeds = inventory["seed"];

        if (coinsTransform)
        {
            imageTransform = coinsTransform.Find("Image");
            counterComponent = coinsTransform.GetComponentInChildren<CounterIncrementer>();

            if (counterComponent)
            {
                // Shows the raw seed count; the multiplied total arrives later through SetValue
                // when the bottle lands.
                counterComponent.Label.text = seeds.ToString();
            }
        }

        BottleContainer bottles = GetComponentInChildren<BottleContainer>();

        if (bottles)
        {
            // Stage is capped at 4, so stage 6 gives level 4.
            int level = Mathf.Min(
                4,
                ProfileAssistant.main.local_profile.levels[LevelProfile.main.level].Stage);

            for (int i = 0; i < bottles.Bottles.Length; i++)
            {
                int bottleLevel = i + 1;
                GameObject bottle = bottles.Bottles[i];

                bottle.SetActive(true);

                Transform emptyLevel = bottle.transform.Find("Empty");
                Transform fullLevel = bottle.transform.Find("Full");

                // Bottle i stands for level i + 1: with level 2, bottle 1 shows Empty and bottles
                // 2 onward show Full. If the stage is 0 or below, or there are fewer bottles than
                // the level, no bottle flies.
                emptyLevel.gameObject.SetActive(bottleLevel < level);
                fullLevel.gameObject.SetActive(bottleLevel >= level);

                if (bottleLevel == level)
                {
                    // Clones from an earlier run carry the "(Clone)" suffix Unity gives
                    // instantiated objects and are removed before a new one is made.
                    foreach (Transform child in bottle.transform.parent)
                    {
                        if (child.name.Contains("(Clone)"))
                        {
                            Destroy(child.gameObject);
                        }
                    }

                    GameObject flyingBottle = Instantiate(bottle, bottle.transform.parent);
                    bottle.SetActive(false);
                    Debug.Log("^^^^^^^^^^^^^^^^^^^^^ StartCoroutine LaunchBottleToGold");
                    // The original bottle is hidden while its clone flies; CancelWith ties the
                    // coroutine to this popup's GameObject.
                    Timing.RunCoroutine(LaunchBottleToGold(flyingBottle, imageTransform, counterComponent).CancelWith(gameObject));
                }
            }
        }
    }
    IEnumerator<float> LaunchBottleToGold(GameObject bottle, Transform targeTransform, CounterIncrementer counter)
    {
        int stageLimit = 4;
        int stage = Mathf.Min(stageLimit, ProfileAssistant.main.local_profile.levels[LevelProfile.main.level].Stage);
        InventoryContainer inventory = SessionAssistant.main.buildingInventory;
        // Applied once to the session's inventory and written back: 101 seeds at 1.5 give 151
        // after truncation. A rerun (an orientation change) finds it multiplied already.
        if (mMultipliedInventory != inventory)
        {
            inventory["seed"] = (int)(inventory["seed"] * GameVariant.main.GetStageMultiplier(stage));
            mMultipliedInventory = inventory;
        }
        int goldCount = inventory["seed"];


        Debug.Log("^^^^^^^^^^^^^^^^^^^^^ LaunchBottleToGold 1");
        //waiting for end of some ui animations, i.e. animation launch coins
        while (CPanel.uiAnimation > 0)
        {
            yield return 0;
        }
        Debug.Log("^^^^^^^^^^^^^^^^^^^^^ LaunchBottleToGold 2");
        //starting bottle animation
        Animation anim = bottle.GetComponent<Animation>();
        anim.Play("bottle_fly");

        Debug.Log("^^^^^^^^^^^^^^^^^^^^^ LaunchBottleToGold 3");
        //storing init position
        Vector3 startPos = bottle.transform.position;
        // The flight lasts as long as the bottle_fly clip.
        float time = anim.GetClip("bottle_fly").length;

        //watching animation - moving bottle to gold icon
        float timer = 0;
        while (timer <= 1)
        {
            Vector3 dest = targeTransform.position; //updating dest steps
            // The timer reaches 1 after the clip's length in seconds, so the movement and the fly
            // animation end together; easeOutCubic slows the bottle as it nears the coin icon.
            timer += Time.deltaTime / time;
            bottle.transform.position = Vector3.Lerp(startPos, dest, Berry.Utils.EasingFunctions.easeOutCubic(timer));
            yield return 0;
        }
        Debug.Log("^^^^^^^^^^^^^^^^^^^^^ LaunchBottleToGold 4");
        // The counter shows the multiplied total only once the bottle arrives.
        counter.SetValue(goldCount);

        //anim bottle - last anim
        anim.Play("bottle_crash");
        // Waits for the crash clip to finish before the clone is destroyed.
        while (anim.isPlaying)
        {
            yield return 0;
        }
        Debug.Log("^^^^^^^^^^^^^^^^^^^^^ LaunchBottleToGold 5 DESTROY bottle");
        Destroy(bottle);
    }
}
