/*
 * Drives the world selection screen. On each enable it initialises the cards under MapContainer.
 * If a world recorded as done in the static Worlds container is not yet done in the profile, it
 * marks that world done, plays the card's done animation, then unlocks the next world and scrolls
 * to it. Static helpers change world states in the local profile: unlocking the lowest locked
 * world, picking the highest open world as current, spending vouchers on travel time, and checking
 * whether timed travel has ended. The card at position i in child order stands for world key i +
 * 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SelectMap : MonoBehaviour
{
        public static SelectMap main;

        public string TravelingBuildingId;
        public Transform MapContainer;
	List<SelectMapCard> MapCards;
        ScrollRectEnsureVisible ScrollSnaper;

        /// <summary>
        /// Holds temporary world states, keyed by world index. FinishMapData fills it, and each
        /// OnEnable reads it and then clears it.
        /// </summary>
        public static GlobalItemContainer<int, MapCardData> Worlds = new GlobalItemContainer<int, MapCardData>();

        void Awake()
        {
            ScrollSnaper = GetComponent<ScrollRectEnsureVisible>();
        }

        void OnEnable()
        {
            main = this;
            ProfileAssistant.main.local_profile.StartPage = PagesEnum.MainMenu;

            var cards = MapContainer.GetComponentsInChildren<SelectMapCard>();
            for (int index = 0; index < cards.Length; index++)
            {
                var card = cards[index];
                card.Init();
            }

            MapCards = new List<SelectMapCard>(cards);

            for (int index = 0; index < cards.Length; index++)
            {
                int mapIndex = index + 1;

                var mapCardProf = ProfileAssistant.main.local_profile.worlds[mapIndex];
                var card = cards[index];

                // Because of the break below, only the first such world in card order is handled.
                if (Worlds.container.TryGetValue(mapIndex, out var temporallyCard) 
                    && temporallyCard.State == MapCardState.Done
                    && mapCardProf.State != MapCardState.Done)
                {
                    mapCardProf.State = MapCardState.Done;
                    ProfileAssistant.main.local_profile.worlds[mapIndex].State = MapCardState.Done
                        ;
                    card.Done(() =>
                    {
                        // Returns a world key or -1; the matching card sits at key - 1.
                        int openedIndex = OpenNextMapData();
                        if (openedIndex >= 0)
                        {
                            var mapCard = MapCards[openedIndex - 1];
                            UnlockMap(mapCard);
                        }
                    });
                    break;
                }
            }

            // Any other recorded states are dropped here, after the first match has been handled.
            Worlds.container.Clear();
            ProfileAssistant.main.SaveUserInventory();


            if (ProfileAssistant.main.local_profile.FirstTraveling)
            {
                // Opens the tutorial on the second card (world 2), so at least two cards must
                // exist.
                StartFirstFreeTraveling(cards[1]);
            }
        }

        IEnumerator TestCoroutine()
        {
            yield return new WaitForSeconds(3);

            SnapTo(MapContainer.GetChild(4));
        }

        public void SnapTo(Transform target, Action finishCallback = null)
        {
            // The callback runs once ScrollRectEnsureVisible has centered the card.
            ScrollSnaper.CenterOnItem(target.GetComponent<RectTransform>(), finishCallback);
        }

        // ReSharper disable once InconsistentNaming
        public static int OpenNextMapData()
        {
            // Candidates are worlds that are Locked or UnlockedTemporally; the lowest key becomes
            // Unlocked with OpenDate set to DateTime.MinValue. Example: keys 2
            // (UnlockedTemporally) and 3 (Locked) unlock world 2 and return 2.
            var worlDatas =  ProfileAssistant.main.local_profile.worlds;
            var lockedMapKeys = worlDatas.container
                .Where(x => x.Value.State == MapCardState.Locked || x.Value.State == MapCardState.UnlockedTemporally)
                .Select(x => x.Key)
                .ToList();
            lockedMapKeys.Sort();

            if (lockedMapKeys.Count > 0)
            {
                var unlockedMapData = worlDatas[lockedMapKeys[0]];
                unlockedMapData.State = MapCardState.Unlocked;
                unlockedMapData.OpenDate = DateTime.MinValue;

                return lockedMapKeys[0];
            }

            return -1;
        }

        public void SetPreviousCurrentMap()
        {
            var worlDatas = ProfileAssistant.main.local_profile.worlds;
            // Example: worlds 1 and 2 open and world 3 locked make world 2 current and call Init
            // on cards[1].
            var ListOfOpenMapKeys = worlDatas.container
                .Where(x => x.Value.State != MapCardState.Locked)
                .Select(x => x.Key)
                .ToList();

            ListOfOpenMapKeys.Sort();

            if (ListOfOpenMapKeys.Count > 0)
            {
                int index;
                int needOpenMapKey = ListOfOpenMapKeys[ListOfOpenMapKeys.Count - 1];

                ProfileAssistant.main.local_profile.CurrentMap = needOpenMapKey;

                index = needOpenMapKey - 1;
                var cards = MapContainer.GetComponentsInChildren<SelectMapCard>();
                if (cards.Length > index)
                    cards[index].Init();
            }

        }

        public static void FinishMapData(int mapIndex)
        {
            // Sets Done only in the static Worlds container; the profile is updated by OnEnable
            // the next time this screen opens. The achievement reports the current world's level
            // count as both the total and the passed count.
            ProfileAssistant.main.local_profile.FirstTraveling = false;

            var mapCardData = ProfileAssistant.main.local_profile.worlds[mapIndex];

            if (mapCardData.State != MapCardState.Done)
            {            
                Worlds[mapIndex].State = MapCardState.Done;
                AchievAssistant.main.ChangeAchievState(
                    achievGlobalTypes.Local,
                    achievTypes.PassMap,
                    mapIndex.ToString(),
                    string.Empty,
                    new PassMapData() {
                        mapQ = 1,
                        totalQ = Level.GetCurrentWorldLevels().Count,
                        passedQ = Level.GetCurrentWorldLevels().Count
                    }
                );
            }
        }

        public void UnlockMap(SelectMapCard mapCard)
        {
            ProfileAssistant.main.SaveUserInventory();

            SnapTo(mapCard.transform, () =>
            {
                mapCard.Unlock();
            }); 
        }

        void StartFirstFreeTraveling(SelectMapCard mapCard)
        {
            CallMapTutorial tutorial = mapCard.GetComponent<CallMapTutorial>();
            if (tutorial)
            {
                tutorial.OpenMapObjTutorial();
            }
        }

        public static void AddTravilingTime(int mapIndex, int minutes, int vouchers)
        {
            // Negative minutes only set NewOpen. Otherwise OpenDate becomes the current time plus
            // the minutes; for example, 30 puts it half an hour ahead.
            ProfileAssistant.main.local_profile["voucher"] -= vouchers;
            if (AnalyticsAssistant.main)
            {
                AnalyticsAssistant.main.SetWorldResourcesSpent("voucher", vouchers);
            }

            if (minutes < 0)
            {
                ProfileAssistant.main.local_profile.worlds[mapIndex].NewOpen = true;
            }
            else
            {
                ProfileAssistant.main.local_profile.worlds[mapIndex].NewOpen = true;
                ProfileAssistant.main.local_profile.worlds[mapIndex].OpenDate = DateTime.Now.AddMinutes(minutes);
            }

            UserProfileUtils.WriteLocalProfileOnDevice();
            ItemCounter.RefreshAll();
            AudioAssistant.Shot("Buy");
        }

        public static bool CheckTravelFinish()
        {
            // True only when the current world is UnlockedTemporally and its OpenDate is now or
            // already past.
            MapCardData selData = ProfileAssistant.main.local_profile.worlds[ProfileAssistant.main.local_profile.CurrentMap];

            return (selData.State == MapCardState.UnlockedTemporally)
                    && selData.OpenDate.Subtract(DateTime.Now).TotalSeconds <= 0;
        }
}
