/*
 * An in-level booster's button: a click starts its logic (a child object), if the profile holds
 * one of the booster or it is free; the backlight shows while the logic waits for its target.
 */
using UnityEngine;

public class BoosterButton : MonoBehaviour
{
    public string boosterItemId;
    public IBoosterLogicPrimitive logic;
    BoosterBacklight backlight;

    public void OnClick()
    {
        if (!SessionAssistant.main.isPlaying || logic.gameObject.activeSelf && logic is IBoosterLogic)
            return;
        if (ProfileAssistant.main.local_profile[boosterItemId] <= 0 && !BoosterList.isFreeBooster(boosterItemId))
        {
            Debug.Log("No booster " + boosterItemId);
            return;
        }
        logic.boosterButton = this;
        logic.gameObject.SetActive(true);
        if (logic is IBoosterLogic coroutineLogic)
        {
            var light = new GameObject("Backlight");
            light.transform.SetParent(transform, false);
            light.AddComponent<Animator>();
            backlight = light.AddComponent<BoosterBacklight>();
            backlight.Show();
            ControlAssistant.swap = null;
            logic.StartCoroutine(coroutineLogic.Logic());
        }
        else
            logic.SendMessage("BoosterActivate");
    }

    public void HandleBackButtLight(string boosterId = "")
    {
        if (backlight)
            backlight.Hide();
        backlight = null;
        ControlAssistant.swap = Chip.Swap;
    }

    public void UselessBoosterClick()
    {
        Debug.Log("Booster " + boosterItemId + " has nothing to do");
    }

    public void BoosterCANTBeAppliedToThisSlot()
    {
        Debug.Log("Booster " + boosterItemId + " can't be applied to this slot");
    }

    public BoosterList boosterList { get { return GetComponentInParent<BoosterList>(); } }

    /// <summary>
    /// During the booster tutorial a long press shows no help.
    /// </summary>
    public void RemoveLongClickListener()
    {
    }

    /// <summary>
    /// The button's counter shows the booster as free when it is.
    /// </summary>
    public void RefreshFreeBooster()
    {
        Debug.Log("Booster " + boosterItemId + (BoosterList.isFreeBooster(boosterItemId) ? " is free" : " is not free"));
    }
}
