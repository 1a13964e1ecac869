/*
 * Runs a timed slot machine whose reels, reward reveal and timer are driven by Animator triggers
 * and a SlotState integer. A spin is allowed only when NextPlayTime has passed. StartGame picks a
 * weighted random outcome, and the animation then plays the matching Win or Show method. Each of
 * those grants its reward and calls TimerStarted, which saves a new NextPlayTime to the profile
 * and counts down on a label. Purchase spends currency to move NextPlayTime to now, waits for the
 * countdown coroutine to reopen play, then spins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BanditPopup : MonoBehaviour
{
    /// <summary>
    /// The chance fields are relative weights, not percentages: each outcome's odds are its value
    /// divided by the sum of the weights in play.
    /// </summary>
    public int WinMovesCount = 5;
    public int LifeChance = 10;
    public int BirdsChance = 10;
    public int LightningChance = 10;
    public int BombsChance = 10;
    public int MovesChance = 10;
    public int GoldChance = 100000;
    public int LoseChance = 10;
    public float WaitSeconds = 30 * 60;
    public int Price = 75;
    private bool mCanPlay;
    public TextMeshProUGUI TimerLabel;

    /// <summary>
    /// PlayerPrefs flag: 0 or absent means the guaranteed first spin is still unused, and 1 means
    /// it has been spent.
    /// </summary>
    private static readonly string SaveKey_FirstUse = "BanditFirstUse";

    private DateTime NextPlayTime;
    private int mCurrentSlotState;
    private bool mFirstUse;

    /// <summary>
    /// Explicit values start at Begin = 100, so Lose1 is 101, Lose10 is 110, Life 111, Moves 115
    /// and Gold 116. These integers go to the animator's SlotState, so reordering the members
    /// changes what the animator receives.
    /// </summary>
    private enum SlotStates
    {
        Unknown = 0,
        Begin = 100,
        Lose1,
        Lose2,
        Lose3,
        Lose4,
        Lose5,
        Lose6,
        Lose7,
        Lose8,
        Lose9,
        Lose10,
        Life,
        Birds,
        Lightning,
        Bombs,
        Moves,
        Gold,
        End,
        Lose,
    }

    private Animator mAnimator;
    private Button mCloseButton;

    void Awake()
    {
        mAnimator = GetComponent<Animator>();
        mFirstUse = PlayerPrefs.GetInt(SaveKey_FirstUse, 0) == 0;
        // Read here, before the first OnEnable checks it.
        if (ProfileAssistant.main.local_profile.bandit != null)
        {
            NextPlayTime = ProfileAssistant.main.local_profile.bandit.NextPlayTime;
        }
    }

    void Start()
    {
        // The first spin shows Lose1 as the starting reel position, before a result is chosen.
        mCurrentSlotState = (int)SlotStates.Lose1;
    }

    private void OnEnable()
    {
        mCanPlay = PlayTimeEvailable;

        if (mCanPlay)
        {
            SetAnimatorTrigger(AnimatorStateNames.Ready);
        }
        else
        {
            SetAnimatorTrigger(AnimatorStateNames.TimerStart);
            StartCoroutine(TimerStartedCoroutine());
        }

        EnableCloseButton();
    }

    /// <summary>
    /// Play is available once NextPlayTime is now or earlier. An unset DateTime counts as
    /// available.
    /// </summary>
    private bool PlayTimeEvailable => NextPlayTime.Subtract(DateTime.Now).TotalSeconds <= 0;

    private void OnDisable()
    {
        HideDisplayTexts();
    }

    private void HideDisplayTexts()
    {
        // Turns off each child of the Text object under Body, so the next opening starts with no
        // result text showing.
        Transform body = transform.FindDeepChild("Body").FindDeepChild("Text");
        foreach (Transform child in body)
        {
            child.gameObject.SetActive(false);
        }
    }

    public void StartGame()
    {
        // Clearing mCanPlay first means a second call cannot start another spin until the
        // countdown or a purchase reopens play.
        if (mCanPlay)
        {
            mCanPlay = false;
            StartCoroutine(StartGameCoroutine());
            if (AnalyticsAssistant.main)
            {
                AnalyticsAssistant.main.SetWBanditPlays();
            }
        }
    }

    IEnumerator StartGameCoroutine()
    {
        DisableCloseButton();

        // The animator is first given the previous result, so the carousel starts from it. One
        // frame later, the new outcome is written for the reels to stop on.
        mAnimator.SetInteger("SlotState", mCurrentSlotState);
        SetAnimatorTrigger(AnimatorStateNames.HandDown);

        SetAnimatorTrigger(AnimatorStateNames.CaruselStart);

        yield return 0;

        mCurrentSlotState = (int)GetRandomState();
        mAnimator.SetInteger("SlotState", mCurrentSlotState);

        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.UseBandit, string.Empty, string.Empty, 1);
    }

    private void SetAnimatorTrigger(AnimatorStateNames triggerName)
    {
        if (mAnimator)
        {
            mAnimator.SetTrigger(triggerName.ToString());
        }
    }

    private SlotStates GetRandomState()
    {
        // The first spin ever, on a level whose realLimitation is None, always gives Moves and
        // stores the flag so this happens only once.
        if (mFirstUse && LevelProfile.main.realLimitation == Limitation.None)
        {
            mFirstUse = false;
            PlayerPrefs.SetInt(SaveKey_FirstUse, 1);
            return SlotStates.Moves;
        }

        var Chances = new Dictionary<SlotStates, int>
        {
            { SlotStates.Birds, BirdsChance },
            { SlotStates.Bombs, BombsChance },
            { SlotStates.Gold, GoldChance },
            { SlotStates.Lightning, LightningChance },
            { SlotStates.Lose, LoseChance },
        };

        // Moves is offered only under that same limitation, and Life only while lives are below
        // LifeLimit.
        if (LevelProfile.main.realLimitation == Limitation.None)
        {
            Chances.Add(SlotStates.Moves, MovesChance);
        }

        if (ProfileAssistant.main.local_profile["life"] < ProfileAssistant.main.local_profile.LifeLimit)
        {
            Chances.Add(SlotStates.Life, LifeChance);
        }

        // With the default weights, no Moves and full lives, the sum is 100040. The int Range
        // returns 1 to 100040. Walking the entries adds each weight to accum, and the first
        // running total at or above the roll wins: a roll of 15 passes Birds (10) and stops at
        // Bombs (20).
        var sum = Chances.Sum(arg => arg.Value);
        var random = UnityEngine.Random.Range(1, sum + 1);
        var accum = 0;
        var result = SlotStates.Lose1;

        foreach (var item in Chances)
        {
            accum += item.Value;
            if (random <= accum)
            {
                result = item.Key;
                break;
            }
        }

        if (SlotStates.Lose == result)
        {
            // The int Range(0, 9) gives 0 to 8, so a loss is shown as one of Lose1 to Lose9.
            var losecount = UnityEngine.Random.Range(0, 9);
            result = (SlotStates)((int)SlotStates.Lose1 + losecount);
        }
        return result;
    }

    public void HandDownFinished()
    {
    }

    public void WinGold()
    {
        Debug.Log("Win Gold");

        // Every active flyer child is copied onto BaseUI and launched, and each landing turns the
        // close button back on.
        IconUIFlyer[] iconFlyer = gameObject.GetComponentsInChildren<IconUIFlyer>(false);
        foreach (IconUIFlyer flyer in iconFlyer)
        {
            GameObject flyerCopy = Instantiate(flyer.gameObject, SessionAssistant.main.BaseUI.transform);
            flyerCopy.transform.position = flyer.transform.position;
            Vector3 localScale = flyerCopy.transform.localScale;
            flyerCopy.transform.localScale = localScale;
            flyerCopy.GetComponent<IconUIFlyer>().LaunchStraight(1f, () =>
            {
                EnableCloseButton();
            });
        }

        string awardType = "Gold";
        if (AnalyticsAssistant.main)
        {
            AnalyticsAssistant.main.SetWBanditAwards(awardType);
        }

        TimerStarted();
    }

    public void WinLife()
    {
        UIAssistant.main.ShowPage("LifesIconUI");

        IconUIFlyer[] iconFlyer = gameObject.GetComponentsInChildren<IconUIFlyer>(false);
        if (iconFlyer.Length > 0)
        {
            // Only the first active flyer is used. The life is granted after it lands.
            IconUIFlyer flyer = iconFlyer[0];
            GameObject flyerCopy = Instantiate(flyer.gameObject, SessionAssistant.main.BaseUI.transform);
            flyerCopy.transform.position = flyer.transform.position;
            Vector3 localScale = flyerCopy.transform.localScale;
            flyerCopy.transform.localScale = localScale;
            flyerCopy.GetComponent<IconUIFlyer>().LaunchStraight(0.3f, () =>
            {
                StartCoroutine(WinLifeFinishCoroutine());
            });
        }

        string awardType = "Life";
        if (AnalyticsAssistant.main)
        {
            AnalyticsAssistant.main.SetWBanditAwards(awardType);
        }

        TimerStarted();
    }

    private IEnumerator WinLifeFinishCoroutine()
    {
        // The limit is checked again at grant time, so a life is never added above LifeLimit.
        // After one second the page opened by WinLife is closed.
        if (ProfileAssistant.main.local_profile["life"] < ProfileAssistant.main.local_profile.LifeLimit)
        {
            ProfileAssistant.main.local_profile["life"] += 1;
            ProfileAssistant.main.SaveUserInventory();
            ItemCounter.RefreshAll();

        }

        yield return new WaitForSeconds(1f);
        UIAssistant.main.ShowPreviousPage();

        EnableCloseButton();
    }

    public void WinMoves()
    {
        UIAssistant.main.ShowPageWithAnimControlDelay("Field");

        IconUIFlyer[] iconFlyer = gameObject.GetComponentsInChildren<IconUIFlyer>(false);
        if (iconFlyer.Length > 0)
        {
            IconUIFlyer flyer = iconFlyer[0];
            GameObject flyerCopy = Instantiate(flyer.gameObject, SessionAssistant.main.BaseUI.transform);
            flyerCopy.transform.position = flyer.transform.position;
            Vector3 localScale = flyerCopy.transform.localScale;
            flyerCopy.transform.localScale = localScale;
            var testMoveInventory = ProfileAssistant.main.local_profile["move"];
            var flying = flyerCopy.GetComponent<IconUIFlyer>();
            // Clearing inventoryName and pointing flyerSource at the copy's own FlyerTarget keeps
            // the flight visual. The moves are added in the callback, which then resumes the
            // session.
            flying.inventoryName = null;

            var target = flying.GetComponentInChildren<FlyerTarget>();
            flying.flyerSource = target;

            flying.LaunchStraight(0.5f, () =>
            {
                SessionAssistant.main.movesCount += WinMovesCount;
                SessionAssistant.main.Continue();
            });
        }

        string awardType = "Moves";
        if (AnalyticsAssistant.main)
        {
            AnalyticsAssistant.main.SetWBanditAwards(awardType);
        }

        TimerStarted();
    }

    public void WinLighting()
    {
        UIAssistant.main.ShowPageWithAnimControlDelay("Field");

        var boosterPrefabName = typeof(SUBoosterLightning).Name;
        LaunchBooster(boosterPrefabName);

        if (AnalyticsAssistant.main)
        {
            AnalyticsAssistant.main.SetWBanditAwards(boosterPrefabName);
        }

        TimerStarted();
    }

    public void WinBirds()
    {
        UIAssistant.main.ShowPageWithAnimControlDelay("Field");

        var boosterPrefabName = typeof(SUBoosterLadybird).Name;
        LaunchBooster(boosterPrefabName);

        if (AnalyticsAssistant.main)
        {
            AnalyticsAssistant.main.SetWBanditAwards(boosterPrefabName);
        }

        TimerStarted();
    }

    public void WinBombs()
    {
        UIAssistant.main.ShowPageWithAnimControlDelay("Field");

        var boosterPrefabName = typeof(SUBoosterBombs).Name;
        LaunchBooster(boosterPrefabName);

        if (AnalyticsAssistant.main)
        {
            AnalyticsAssistant.main.SetWBanditAwards(boosterPrefabName);
        }

        TimerStarted();
    }

    private void LaunchBooster(string boosterPrefabName)
    {
        // Only active children are found. The copy's children are switched on because they may be
        // hidden in the popup.
        BanditBonusFlyer[] bonusFlyers = gameObject.GetComponentsInChildren<BanditBonusFlyer>(false);

        if (bonusFlyers.Length > 0)
        {
            BanditBonusFlyer bonusFlyer = bonusFlyers[0];
            GameObject flyerCopy = Instantiate(bonusFlyer.gameObject, SessionAssistant.main.BaseUI.transform);
            Vector3 localScale = flyerCopy.transform.localScale;
            flyerCopy.transform.localScale = bonusFlyer.transform.localScale;
            flyerCopy.transform.position = bonusFlyer.transform.position;
            foreach (Transform child in flyerCopy.transform)
            {
                child.gameObject.SetActive(true);
            }
            flyerCopy.GetComponent<BanditBonusFlyer>().Launch(boosterPrefabName);
        }
    }

    public void ShowReward()
    {
        SetAnimatorTrigger(AnimatorStateNames.RewardStart);
    }

    public void ShowLose()
    {
        SetAnimatorTrigger(AnimatorStateNames.TimerStart);

        TimerStarted();
        EnableCloseButton();

        if (AnalyticsAssistant.main)
        {
            AnalyticsAssistant.main.SetWBanditLosses();
        }
    }

    public void TimerStarted()
    {
        EnableButtons(true);
        // The cooldown restarts from this moment and is saved straight away, so it holds across
        // sessions.
        NextPlayTime = DateTime.Now.AddSeconds(WaitSeconds);
        ProfileAssistant.main.local_profile.bandit.NextPlayTime = NextPlayTime;
        ProfileAssistant.main.SaveUserInventory();
        StartCoroutine(TimerStartedCoroutine());
    }

    IEnumerator TimerStartedCoroutine()
    {
        // Each tick recomputes the time left, clears mCanPlay and shows minutes and seconds, for
        // example 1799 s as 29:59. Hours are not shown. Once the time is up it fires TimerStop,
        // waits for the end of the frame, and reopens play with Ready.
        while (true)
        {
            TimeSpan timeLeft = NextPlayTime.Subtract(DateTime.Now);

            mCanPlay = false;

            if (timeLeft.TotalSeconds <= 0)
            {
                SetAnimatorTrigger(AnimatorStateNames.TimerStop);
                yield return new WaitForEndOfFrame();
                mCanPlay = true;
                TimerLabel.text = "00:00";
                SetAnimatorTrigger(AnimatorStateNames.Ready);
                yield break;
            }

            TimerLabel.text = $"{timeLeft.Minutes:00}:{timeLeft.Seconds:00}";
            yield return new WaitForSeconds(1);
        }
    }

    public void Purchase()
    {
        if (CPanel.uiAnimation == 0)
        {
            if (ProfileAssistant.main.local_profile["seed"] >= Price)
            {
                ProfileAssistant.main.local_profile["seed"] -= Price;
                ItemCounter.RefreshAll();
                // Setting NextPlayTime to now lets the running countdown reach zero on its next
                // tick. Buttons stay disabled until TimerStarted turns them back on.
                NextPlayTime = DateTime.Now;
                ProfileAssistant.main.local_profile.bandit.NextPlayTime = NextPlayTime;
                ProfileAssistant.main.SaveUserInventory();
                EnableButtons(false);
                StartCoroutine(StartAfterPurchaseCoroutine());
                if (AnalyticsAssistant.main)
                {
                    AnalyticsAssistant.main.SetWBanditPurchases();
                }
            }
            else
            {
                GoldEnoughCounter.Price = Price;
                UIAssistant.main.ShowPage("win_BuyCoins");
            }
        }
    }

    private IEnumerator StartAfterPurchaseCoroutine()
    {
        // The spin starts only after the countdown has set mCanPlay.
        while (!mCanPlay)
        {
            yield return 0;
        }

        StartGame();
    }

    void EnableCloseButton()
    {
        if (!mCloseButton)
        {
            // The sibling named Close under the parent is looked up once and cached.
            mCloseButton = transform.parent.Find("Close").GetComponent<Button>();
        }
        mCloseButton.interactable = true;
    }
    void DisableCloseButton()
    {
        if (!mCloseButton)
        {
            mCloseButton = transform.parent.Find("Close").GetComponent<Button>();
        }
        mCloseButton.interactable = false;
    }

    void EnableButtons(bool en)
    {
        Button[] buttons = transform.GetComponentsInChildren<Button>(true);
        foreach (var button in buttons)
        {
            button.interactable = en;
        }
    }

    /// <summary>
    /// Trigger names are passed as ToString of these members, so they must match the animator's
    /// parameter names.
    /// </summary>
    private enum AnimatorStateNames
    {
        HandDown,
        CaruselStart,
        CaruselFinish,
        RewardStart,
        TimerStart,
        TimerStop,
        Ready,
    }
}
