/*
 * Keeps the gift rules for the local profile: a once-per-period daily reward popup, cooldown or
 * daily-reset limits on gifts sent to friends, an extra-moves popup and a first-login reward. Time
 * checks use TrueTime.NowLocal, and every entry point gives up when TrueTime.IsKnown is false.
 * Gift timestamps and counts live in ProfileAssistant.main.RealLocalProfile and are saved through
 * UserProfileUtils.WriteProfileGiftsOnDevice. When no popup is shown, CloseRewardPopups removes
 * the DailyBonusWindow map event from MapEventAssistant so its queue can move on.
 */
using Berry.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GiftAssistant : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static popup methods read DailyScale and TransmittedGiftList through it,
    /// so they need an awakened instance.
    /// </summary>
    public static GiftAssistant main;
    /// <summary>
    /// Chooses the period length (day, hour or minute) that TryShowDailyRewardPopup counts in.
    /// </summary>
    public DailyScaleTypes DailyScale;
    public List<DailyBonusChestData> DailyChestList;
    /// <summary>
    /// One entry per gift id; GetTransmittedGiftLimitation returns the first match, or null when
    /// the id is absent.
    /// </summary>
    public List<TransmittedGiftLimitation> TransmittedGiftList;

    private void Awake()
    {
        main = this;
    }

    public TransmittedGiftLimitation GetTransmittedGiftLimitation(string giftId)
    {
        return TransmittedGiftList.Find(x => x.GiftId == giftId);
    }

    /// <summary>
    /// When the next daily period (day, hour or minute) begins after the time given: the next
    /// bonus can be had then.
    /// </summary>
    public static DateTime NextPeriodStart(DateTime time)
    {
        switch (main.DailyScale)
        {
            case DailyScaleTypes.Hour:
                return time.Date.AddHours(time.Hour + 1);
            case DailyScaleTypes.Minute:
                return time.Date.AddHours(time.Hour).AddMinutes(time.Minute + 1);
            default:
                return time.Date.AddDays(1);
        }
    }

    /// <summary>
    /// Shows the daily bonus page only when the current period is exactly one period after the
    /// stored FirstGiftTime. Otherwise it restarts the count or waits, then closes the reward
    /// event.
    /// </summary>
    public static void TryShowDailyRewardPopup()
    {
        if (!TrueTime.IsKnown)
        {
            CloseRewardPopups();
            return;
        }

        var profileData = ProfileAssistant.main.RealLocalProfile.RecievedDailyBonus;
        if (profileData != null && profileData.FirstGiftTime.HasValue)
        {
            // A default DateTime, so both times are counted as whole periods since the same origin
            // and can be compared.
            DateTime startDate = new DateTime();

            int countFromStart = 0;
            int currCount = 0;

            // The (int) cast drops the fractional part. On the Day scale, a FirstGiftTime of 23:00
            // and a time of 01:00 the next day differ by 1, even though only two hours have
            // passed.
            switch (main.DailyScale)
            {
                case DailyScaleTypes.Day:
                    countFromStart = (int)profileData.FirstGiftTime.Value.Subtract(startDate).TotalDays;
                    currCount = (int)TrueTime.NowLocal.Subtract(startDate).TotalDays;
                    break;

                case DailyScaleTypes.Hour:
                    countFromStart = (int)profileData.FirstGiftTime.Value.Subtract(startDate).TotalHours;
                    currCount = (int)TrueTime.NowLocal.Subtract(startDate).TotalHours;
                    break;

                case DailyScaleTypes.Minute:
                    countFromStart = (int)profileData.FirstGiftTime.Value.Subtract(startDate).TotalMinutes;
                    currCount = (int)TrueTime.NowLocal.Subtract(startDate).TotalMinutes;
                    break;
            }

            Debug.LogFormat("Прошло с последней записи {0} дней, с текущего времени {1}", countFromStart, currCount);

            if (currCount - countFromStart == 0)
            {
                Debug.Log("Не прошел день, ничего не даем");
                CloseRewardPopups();
            }
            else if (currCount - countFromStart == 1)
            {
                // This branch leaves FirstGiftTime unchanged, so the popup will show again on the
                // next call in this period unless the daily bonus page moves the stamp.
                Debug.Log("Прошел 1 день, выдаем награду");
                UIAssistant.main.ShowPageWithAnimControlDelay("win_DailyBonus");
            }
            else
            {
                // A gap of two or more periods, or a negative gap if the clock went back, restarts
                // the count from now without giving a reward.
                Debug.Log("Прошло больше дня, сбрасываем счет, ничего не даем");
                profileData.PassedDays = 0;
                profileData.FirstGiftTime = TrueTime.NowLocal;
                UserProfileUtils.WriteProfileGiftsOnDevice();
                CloseRewardPopups();
            }
        }
        else
        {
            Debug.Log("Создаем инфу для последующих показов");
            // Runs on first use: it stamps the current period so the reward can show in the next
            // one.
            ProfileAssistant.main.RealLocalProfile.RecievedDailyBonus = new RecievedDailyBonusProfileData
            {
                PassedDays = 0,
                FirstGiftTime = TrueTime.NowLocal
            };
            UserProfileUtils.WriteProfileGiftsOnDevice();
            CloseRewardPopups();
        }
    }

    /// <summary>
    /// With onlyActive false, it also calls RemovePendingEvents before removing the
    /// DailyBonusWindow event. If that event is current, RemoveEvent restores input and starts the
    /// next queued event.
    /// </summary>
    public static void CloseRewardPopups(bool onlyActive = true)
    {
        LevelList.ShowPage(false);

        if (!onlyActive)
        {
            MapEventAssistant.main.RemovePendingEvents(MapEventNames.DailyBonusWindow);
        }

        MapEventAssistant.main.RemoveEvent(MapEventNames.DailyBonusWindow);
    }

    /// <summary>
    /// Shows the extra-moves gift popup when the "move" gift is in cooldown mode, its cooldown has
    /// passed and the player has at least one friend. In every other case it closes the reward
    /// event.
    /// </summary>
    public static void TryOpenExtraMovesPopup()
    {
        if (!TrueTime.IsKnown)
        {
            CloseRewardPopups();
            return;
        }

        TransmittedGiftLimitation giftLimitation = main.GetTransmittedGiftLimitation("move");
        if (giftLimitation != null)
        {
            TransmittedGiftProfileData giftProfile = ProfileAssistant.main.RealLocalProfile.TransmittedGifts[giftLimitation.GiftId];

            // DateTime.MinValue marks a gift that was never sent, so the cooldown starts now. This
            // stamp is saved only if the popup opens below.
            if (giftProfile.FirstGiftTime == DateTime.MinValue)
            {
                giftProfile.FirstGiftTime = TrueTime.NowLocal;
            }

            // Reset-mode limits never open this popup; they fall through to CloseRewardPopups.
            if (!giftLimitation.Reset)
            {
                var limit = giftLimitation.GetTimeSpan().TotalSeconds;
                var pastTime = TrueTime.NowLocal.Subtract(giftProfile.FirstGiftTime).TotalSeconds;
                if (pastTime > limit)
                {
                    DebugHelper.Log(DebugName.Facebook, "Пора дарить подарки (extra moves)");

                    List<FriendUser> friends = ProfileAssistant.main.GetUserFriends();
                    if (friends.Count > 0)
                    {
                        // The cooldown is restarted and saved before the popup opens. The method
                        // returns here without closing the event, so the popup keeps the map queue
                        // busy.
                        giftProfile.FirstGiftTime = TrueTime.NowLocal;
                        UserProfileUtils.WriteProfileGiftsOnDevice();
                        UIAssistant.main.ShowPageWithAnimControlDelay("ExtraMovesGift");
                        return;
                    }
                }
                else
                {
                    DebugHelper.Log(DebugName.Facebook, "Еще рано дарить подарки (extra moves)");
                }

            }
        }

        CloseRewardPopups();
    }

    /// <summary>
    /// Waits one MEC frame and then shows the extra-moves page.
    /// </summary>
    private static IEnumerator<float> OpenExtraMovesPopupRoutine()
    {
        // можно не ждать. так как попап поднимется над окном победы
        yield return MEC.Timing.WaitForOneFrame;
        UIAssistant.main.ShowPageWithAnimControlDelay("ExtraMovesGift");
    }

    /// <summary>
    /// Check if player can transmit this gift
    /// </summary>
    /// <param name="itemId">ID item (move, gold, candy, etc)</param>
    /// <returns>result</returns>
    public bool CanTransmitGift(string itemId, bool needSaveData = true)
    {
        // Without a known time none of the limits can be judged, so sending is refused.
        if (!TrueTime.IsKnown)
        {
            return false;
        }

        TransmittedGiftLimitation giftLimitation = main.GetTransmittedGiftLimitation(itemId);
        if (giftLimitation == null)
        {
            DebugHelper.LogFormat(DebugName.Facebook, "Gift {0} не добавлен в настройки Gift Limits на BerryPanel", itemId);
            return false;   // дефолтное поведение
        }

        TransmittedGiftProfileData giftProfile = ProfileAssistant.main.RealLocalProfile.TransmittedGifts[itemId];

        // Reset mode: up to Limit sends per day, with the counter cleared at the time of day
        // stored in TimeLimit.
        if (giftLimitation.Reset)
        {
            // высчитываем, когда должен произойти сброс счетчика
            TimeSpan resetTC = giftLimitation.GetTimeSpan();
            // Only the Hours and Minutes of the parsed span are used as the reset time of day. For
            // "0.10:00:00" the reset time is 10:00 today.
            DateTime checkTime = new DateTime(TrueTime.NowLocal.Year, TrueTime.NowLocal.Month, TrueTime.NowLocal.Day, resetTC.Hours, resetTC.Minutes, 0);
            // If it is not yet 10:00, for example 08:00 on the 12th, the last reset was 10:00 on
            // the 11th.
            if (TrueTime.NowLocal < checkTime)
            {
                checkTime = checkTime.AddDays(-1);
            }

            // если отправляли до сброса
            if (giftProfile.FirstGiftTime < checkTime)
            {
                // This reset changes the profile only in memory. It is saved when
                // IncrementTransmittedGift runs after a send.
                giftProfile.FirstGiftTime = TrueTime.NowLocal;
                giftProfile.Quantity = 0;
                DebugHelper.LogFormat(DebugName.Facebook, "Дарили до точки сброса. Снова можем дарить ({0})", itemId);
                return true;
            }
            else
            {
                DebugHelper.LogFormat(DebugName.Facebook, "Последний раз дарили ({0}) в {1}, Quantity {2}", itemId, giftProfile.FirstGiftTime, giftProfile.Quantity);

                // Example: with Limit 3, sends 0, 1 and 2 pass and the fourth is refused until the
                // next reset time.
                if (giftProfile.Quantity < giftLimitation.Limit)
                {
                    DebugHelper.LogFormat(DebugName.Facebook, "Лимита не достигли, можем дарить ({0})", itemId);
                    return true;
                }
                else
                {
                    DebugHelper.LogFormat(DebugName.Facebook, "Достигли лимита, не можем дарить ({0}), Time now {1}, Check Time {2}", itemId, TrueTime.NowLocal, checkTime);
                }
            }
        }
        else
        {
            // Cooldown mode: FirstGiftTime holds the time of the last send, and the elapsed
            // seconds must strictly exceed the span.
            var limit = giftLimitation.GetTimeSpan().TotalSeconds;
            var pastTime = TrueTime.NowLocal.Subtract(giftProfile.FirstGiftTime).TotalSeconds;
            if (pastTime > limit)
            {
                DebugHelper.LogFormat(DebugName.Facebook, "Пора дарить подарки ({0})", itemId);
                return true;
            }
            else
            {
                DebugHelper.Log(DebugName.Facebook, "Еще рано дарить подарки (extra moves)");
            }
        }

        return false;
    }

    /// <summary>
    /// Records one send: it stamps the time that both modes of CanTransmitGift measure from, adds
    /// one to Quantity and saves.
    /// </summary>
    public void IncrementTransmittedGift(string itemId)
    {
        TransmittedGiftProfileData giftProfile = ProfileAssistant.main.RealLocalProfile.TransmittedGifts[itemId];
        giftProfile.FirstGiftTime = TrueTime.NowLocal;
        giftProfile.Quantity++;
        UserProfileUtils.WriteProfileGiftsOnDevice();
    }

    public void TakeRewardForFirstLogin()
    {
        // Each pair maps a profile item key (a) to an amount stored as text (b).
        StringPairContainer firstLoginReward = ProjectParameters.main.firstFBLoginReward;

        foreach (Pair itemPair in firstLoginReward.container)
        {
            int value = 0;
            // Text that does not parse adds nothing, so the loop goes on with the other items.
            if (!int.TryParse(itemPair.b, out value))
            {
                value = 0;
            }

            ProfileAssistant.main.local_profile[itemPair.a] += value;
        }
    }
}

/// <summary>
/// Editor-set limit for one gift id. Limit is used only in reset mode, and TimeLimit is either a
/// cooldown length or a daily reset time, depending on Reset.
/// </summary>
[Serializable]
public class TransmittedGiftLimitation
{
    public string GiftId;
    public int Limit;
    public string TimeLimit;
    public bool Reset;

    public TimeSpan GetTimeSpan()
    {
        TimeSpan ts = new TimeSpan();
        // On a parse failure, the out value is TimeSpan.Zero. That means no cooldown in cooldown
        // mode and a reset at midnight in reset mode.
        if (!TimeSpan.TryParse(TimeLimit, out ts))
        {
            Debug.LogError("Неправильный формат даты. Должен быть 'd.h:m:s'");
        }

        return ts;
    }
}

[Serializable]
public class DailyBonusChestData
{
    public int DaysRange;
    public List<DailyBonusItemData> GiftList = new List<DailyBonusItemData>();
    public int QFromChestRangeFrom;
    public int QFromChestRangeTo;
    public GameObject ChestPrefab;
    public string ChestLocalization;
}

[Serializable]
public class DailyBonusItemData
{
    public int Probability;
    public InventoryPrefabItemInfo GiftInfo = new InventoryPrefabItemInfo();
}
