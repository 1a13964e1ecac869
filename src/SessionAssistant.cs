/*
 * The session of the level being played (LevelProfile.main): the player's swaps, the matches
 * found on the settled field and destroyed, the moves or time left, the goals, and the end of the
 * level as won or lost.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SessionAssistant : MonoBehaviour
{
    public static SessionAssistant main;

    /// <summary>
    /// The root of the game's UI.
    /// </summary>
    public GameObject BaseUI;
    /// <summary>
    /// The camera that shows the field.
    /// </summary>
    public Camera FieldCamera;
    /// <summary>
    /// The map objects whose change the level just played has caused; they wait to be shown on the
    /// map before they change again.
    /// </summary>
    public List<string> ObjectsToCheck = new List<string>();
    /// <summary>
    /// The score of the level being played.
    /// </summary>
    public int score;
    /// <summary>
    /// What the session has collected on the field and not given to the profile yet: coins (seed)
    /// and resources (wood, mana, gem).
    /// </summary>
    public InventoryContainer buildingInventory = new InventoryContainer();
    /// <summary>
    /// The reward the won level carried on the map (a building's item); null for none.
    /// </summary>
    public RewardPrefabInfo collectedReward;
    /// <summary>
    /// The booster the won level gave; null for none.
    /// </summary>
    public RewardBoosterPrefabInfo collectedBoosterReward;
    /// <summary>
    /// The booster a level gives when it is first won, by level id.
    /// </summary>
    public Dictionary<int, RewardBoosterPrefabInfo> BoosterRewards = new Dictionary<int, RewardBoosterPrefabInfo>();

    /// <summary>
    /// The factor of every score.
    /// </summary>
    public static float scoreC = 1f;

    /// <summary>
    /// The target selectors' settings, by name.
    /// </summary>
    public List<TargetPriorityObject> TargetPriorities = new List<TargetPriorityObject>();
    /// <summary>
    /// The field objects that target selectors leave alone.
    /// </summary>
    public List<TargetGlobalIgnore> TargetGlobalIgnores = new List<TargetGlobalIgnore>();
    /// <summary>
    /// What the no-more-moves popup adds: moves, or seconds.
    /// </summary>
    public int extraMoves = 5;
    public int extraTime = 15;

    /// <summary>
    /// True while the level is played: the limit counts and the player may swap.
    /// </summary>
    public bool isPlaying;
    /// <summary>
    /// False while a tutorial takes the player's input.
    /// </summary>
    public bool interaction = true;
    /// <summary>
    /// True while a swap runs: nothing else may start.
    /// </summary>
    public bool CriticalOperation;
    public bool swaping;
    public int movesCount;
    public float timeLeft;
    /// <summary>
    /// The swaps made, the matches found and the field's events (destroys) since the level began.
    /// </summary>
    public int swapEvent;
    public int matchCount;
    public int eventCount;
    /// <summary>
    /// How many chips of each colour (by chip id) the level's colour goal still asks for.
    /// </summary>
    public int[] countOfEachTargetCount = new int[Chip.chipTypes.Length];
    /// <summary>
    /// The sugar drops still to come in.
    /// </summary>
    public int creatingSugarDropsCount;
    public bool CanGenerateNewChips = true;
    /// <summary>
    /// How many flights to the level's counters are under way; the level does not end before
    /// they land.
    /// </summary>
    public int CanStopGameCounter;
    /// <summary>
    /// The level ended won (target) or lost (limitation).
    /// </summary>
    public bool targetRoutineIsOver;
    public bool limitationRoutineIsOver;

    int mMovementID;
    bool mSwapByPlayer;

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// A move of the player: the swap of the chips at from and to, and the match it makes (null
    /// for none); potencial is how many chips the match takes.
    /// </summary>
    public class Move
    {
        public int2 from;
        public int2 to;
        public Solution solution;
        public int potencial;
    }

    /// <summary>
    /// A line of three or more chips of one colour.
    /// </summary>
    public class Solution
    {
        public List<Chip> chips = new List<Chip>();
        public int id;
    }

    /// <summary>
    /// The goals are met: each colour asked for is collected, and every sugar drop has come in and
    /// gone down.
    /// </summary>
    public bool reachedTheTarget
    {
        get
        {
            LevelProfile level = LevelProfile.main;
            if (level == null || level.targets.Count == 0)
                return false;
            if (level.targets.Contains(FieldTarget.Color) && countOfEachTargetCount.Any(x => x > 0))
                return false;
            if (level.targets.Contains(FieldTarget.SugarDrop) && (creatingSugarDropsCount > 0 || SugarChip.live_count > 0))
                return false;
            if (level.targets.Contains(FieldTarget.Duel) && Slot.all.Values.Any(x => Jam.GetType(x) == "Jam B"))
                return false;
            if (level.targets.Contains(FieldTarget.Score) && score < level.targetScore)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Starts the session of LevelProfile.main on the field just made.
    /// </summary>
    public void StartSession()
    {
        LevelProfile level = LevelProfile.main;
        StopAllCoroutines();
        score = 0;
        buildingInventory = new InventoryContainer();
        swapEvent = matchCount = eventCount = CanStopGameCounter = 0;
        movesCount = level.moveCount;
        timeLeft = level.duration;
        countOfEachTargetCount = Enumerable.Repeat(-1000000, Chip.chipTypes.Length).ToArray();
        for (int i = 0; i < level.targetColorCount.Length && i < countOfEachTargetCount.Length; i++)
            if (level.targetColorCount[i] > 0)
                countOfEachTargetCount[i] = level.targetColorCount[i];
        creatingSugarDropsCount = level.targetSugarDropsCount;
        targetRoutineIsOver = limitationRoutineIsOver = false;
        swaping = CriticalOperation = false;
        timeIsFreeze = ZXBoosterFreezeTime.busy = false;
        isPlaying = true;
        BoosterList.freeBoosters.Clear();
        TrailerAssistant.CreateNewTrailers();
        DinaLabel.words["TargetScore"] = () => LevelProfile.main.targetScore.ToString();
        DinaLabel.words["ScoreLeft"] = () => Mathf.Max(0, LevelProfile.main.targetScore - score).ToString();
        DinaLabel.words["SugarDropsLeft"] = () => (creatingSugarDropsCount + SugarChip.live_count).ToString();
        DinaLabel.words["MovesLeft"] = () => movesCount.ToString();
        DinaLabel.words["TimeLeft"] = () => Mathf.CeilToInt(timeLeft).ToString();
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0} starts: {1}, goal {2}", level.level, LimitText(), TargetText());
        StartCoroutine(SessionRoutine());
        CutScene.main.PlayScenario(level.scenario);
    }

    string LimitText()
    {
        switch (LevelProfile.main.realLimitation)
        {
            case Limitation.Moves: return movesCount + " moves";
            case Limitation.Time: return Mathf.CeilToInt(timeLeft) + " seconds";
            default: return "no limit";
        }
    }

    string TargetText()
    {
        return string.Join(", ", LevelProfile.main.targets.Select(x => x != FieldTarget.Color ? x.ToString()
            : string.Join(" ", countOfEachTargetCount.Select((count, id) => count > 0 ? count + " " + Chip.chipTypes[id] : null).Where(t => t != null))));
    }

    /// <summary>
    /// Waits for the settled field after each change: the goals met win the level; the limit
    /// reached opens the no-more-moves popup, which resumes the level or loses it.
    /// </summary>
    IEnumerator SessionRoutine()
    {
        while (true)
        {
            yield return null;
            if (!CanIWait() || CanStopGameCounter > 0)
                continue;
            if (reachedTheTarget)
            {
                isPlaying = false;
                targetRoutineIsOver = true;
                Win();
                yield break;
            }
            if (IsLimitReached() && !ProfileAssistant.main.local_profile.RelaxMode)
            {
                isPlaying = false;
                UIAssistant.main.ShowPage("NoMoreMoves");
                while (!isPlaying && UIAssistant.main.GetCurrentPage() == "NoMoreMoves")
                    yield return null;
                if (!isPlaying)
                {
                    limitationRoutineIsOver = true;
                    Lose();
                    yield break;
                }
                while (IsLimitReached())
                    yield return null;
            }
            if (isPlaying && FindMoves().Count == 0)
                Shuffle();
        }
    }

    void Update()
    {
        if (!isPlaying || Slot.all.Count == 0)
            return;
        if (LevelProfile.main.realLimitation == Limitation.Time && !swaping && !timeIsFreeze)
            timeLeft = Mathf.Max(0, timeLeft - Time.deltaTime);
        if (!CanIWait())
            return;
        List<Solution> solutions = FindSolutions(false);
        foreach (Solution solution in solutions)
        {
            matchCount++;
            Chip center = solution.chips[solution.chips.Count / 2];
            ScoreAssistant.main.SetScoreForSolutionCount(solution.chips.Count, center.transform.position, solution.id);
            MakePowerup(solution, center);
            SpreadJam(solution);
        }
        foreach (Chip chip in solutions.SelectMany(x => x.chips).Distinct().ToList())
        {
            chip.logic.SetScoreForShow(DestroyByWho.Matching);
            chip.DestroyChip();
        }
        HitBlocksBeside(solutions);
    }

    /// <summary>
    /// The field has settled: no swap runs, no chip is busy, moving or being destroyed, and no
    /// empty slot waits for a chip.
    /// </summary>
    public bool CanIWait()
    {
        if (swaping || Chip.busyList.Count > 0)
            return false;
        foreach (Slot slot in Slot.all.Values)
        {
            if (slot.chip && (slot.chip.destroying || slot.chip.IsMoving))
                return false;
            if (!slot.chip && !slot.block && (slot.generator || slot.slotGravity && slot.slotGravity.enabled
                && slot[Berry.Utils.Utils.MirrorSide(slot.slotGravity.gravityDirection)]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// The lines of three or more matchable chips of one colour, across and up; with anyState,
    /// busy chips count too.
    /// </summary>
    List<Solution> FindSolutions(bool anyState)
    {
        List<Solution> solutions = new List<Solution>();
        foreach (Side direction in new[] { Side.Right, Side.Top })
            foreach (Slot start in Slot.all.Values)
            {
                int id = MatchId(start, anyState);
                Slot before = start[Berry.Utils.Utils.MirrorSide(direction)];
                if (id < 0 || before && MatchId(before, anyState) == id)
                    continue;
                Solution line = new Solution { id = id };
                for (Slot slot = start; slot && MatchId(slot, anyState) == id; slot = slot[direction])
                    line.chips.Add(slot.chip);
                if (line.chips.Count >= 3)
                    solutions.Add(line);
            }
        return solutions;
    }

    static int MatchId(Slot slot, bool anyState)
    {
        Chip chip = slot.chip;
        if (!chip || !chip.IsColored() || chip.destroying || slot.block || !chip.logic.IsMatchable() || !anyState && chip.busy)
            return -1;
        return chip.id;
    }

    /// <summary>
    /// The player swaps two neighbour chips; a swap that makes no line swaps back unless forced.
    /// </summary>
    public void SwapByPlayer(Chip a, Chip b, bool force)
    {
        if (!isPlaying || !interaction || CriticalOperation || !a || !b || !a.slot || !b.slot
            || !a.logic.Swapable || !b.logic.Swapable || !a.FreeForCatch || !b.FreeForCatch || !CanIWait())
            return;
        StartCoroutine(SwapRoutine(a, b, force));
    }

    /// <summary>
    /// Whether the player's swap runs; a swap the player makes another way (the exchange booster)
    /// sets it, and counts as a move.
    /// </summary>
    public bool IsSwapByPlayer
    {
        get { return mSwapByPlayer; }
        set
        {
            if (!value)
                return;
            swapEvent++;
            if (LevelProfile.main.realLimitation == Limitation.Moves)
                movesCount--;
        }
    }

    IEnumerator SwapRoutine(Chip a, Chip b, bool force)
    {
        CriticalOperation = swaping = mSwapByPlayer = true;
        a.busy = b.busy = true;
        Slot slotA = a.slot, slotB = b.slot;
        Chip mixer = GetMixer(a, b);
        slotA.chip = b;
        slotB.chip = a;
        while (a.IsMoving || b.IsMoving)
            yield return null;
        if (!force && !mixer && FindSolutions(true).Count == 0)
        {
            slotA.chip = a;
            slotB.chip = b;
            while (a.IsMoving || b.IsMoving)
                yield return null;
        }
        else
        {
            swapEvent++;
            if (LevelProfile.main.realLimitation == Limitation.Moves)
                movesCount--;
            DebugHelper.LogFormat(DebugName.SessionAssistant, "Swap {0}-{1}: {2} left", slotA.coord, slotB.coord, LimitText());
            // The swap's watchers see it a frame before its lines are taken.
            yield return null;
        }
        a.busy = b.busy = false;
        CriticalOperation = swaping = mSwapByPlayer = false;
        if (mixer)
            Mix(mixer, a, b);
    }

    /// <summary>
    /// The swaps that would make a line now, each with its line; with accidentalCombo every
    /// swap of two swappable neighbours is listed, the ones that make no line with none.
    /// </summary>
    public List<Move> FindMoves(bool accidentalCombo = false)
    {
        List<Move> moves = new List<Move>();
        foreach (Slot slot in Slot.all.Values.ToList())
            foreach (Side side in new[] { Side.Right, Side.Top })
            {
                Slot other = slot[side];
                if (!slot.chip || !other || !other.chip || !slot.chip.logic.Swapable || !other.chip.logic.Swapable)
                    continue;
                Chip a = slot.chip, b = other.chip;
                slot.chip = b;
                other.chip = a;
                Solution solution = FindSolutions(true).Where(x => x.chips.Contains(a) || x.chips.Contains(b)).OrderByDescending(x => x.chips.Count).FirstOrDefault();
                slot.chip = a;
                other.chip = b;
                if (solution != null || accidentalCombo)
                    moves.Add(new Move { from = slot.coord, to = other.coord, solution = solution, potencial = solution == null ? 0 : solution.chips.Count });
            }
        return moves;
    }

    /// <summary>
    /// A new field event; its number.
    /// </summary>
    public int EventCounter()
    {
        return ++eventCount;
    }

    /// <summary>
    /// Something on the field moved or went: its number.
    /// </summary>
    public int GetMovementID()
    {
        return ++mMovementID;
    }

    /// <summary>
    /// A chip of the field is destroyed: a colour the goal asks for counts down.
    /// </summary>
    public void OnChipDestroyed(Chip chip)
    {
        if (chip.IsColored() && chip.id < countOfEachTargetCount.Length && countOfEachTargetCount[chip.id] > 0)
        {
            countOfEachTargetCount[chip.id]--;
            LaunchTargetFlyer(chip);
        }
    }

    /// <summary>
    /// Whether the field target is a goal of the level.
    /// </summary>
    public bool IsItTarget(FieldTarget target)
    {
        return LevelProfile.main != null && LevelProfile.main.targets.Contains(target);
    }

    /// <summary>
    /// Whether an object of the field (a coloured chip by its colour, or a sugar drop) is still
    /// asked for by the level's goals.
    /// </summary>
    public bool IsItTarget(string objectName, bool colored = false, int colorId = -1)
    {
        if (colored)
            return IsItTarget(FieldTarget.Color) && colorId >= 0 && colorId < countOfEachTargetCount.Length && countOfEachTargetCount[colorId] > 0;
        return objectName == "Sugar" && IsItTarget(FieldTarget.SugarDrop);
    }

    public bool IsLimitReached()
    {
        switch (LevelProfile.main.realLimitation)
        {
            case Limitation.Moves: return movesCount <= 0;
            case Limitation.Time: return timeLeft <= 0;
            default: return false;
        }
    }

    /// <summary>
    /// How much of the level's limit is used, from 0 to 1.
    /// </summary>
    public float GetResource()
    {
        LevelProfile level = LevelProfile.main;
        switch (level.realLimitation)
        {
            case Limitation.Moves: return level.moveCount > 0 ? 1f - (float)movesCount / level.moveCount : 0f;
            case Limitation.Time: return level.duration > 0 ? 1f - timeLeft / level.duration : 0f;
            default: return 0f;
        }
    }

    public bool LevelIsOver()
    {
        return targetRoutineIsOver || limitationRoutineIsOver;
    }

    public void AddExtraMoves()
    {
        movesCount += extraMoves;
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0} goes on: {1} left", LevelProfile.main.level, LimitText());
    }

    public void AddExtraTime()
    {
        timeLeft += extraTime;
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0} goes on: {1} left", LevelProfile.main.level, LimitText());
    }

    /// <summary>
    /// The level is lost: it costs a life, and the map comes back.
    /// </summary>
    void Lose()
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        if (profile["life"] > 0)
            profile["life"] -= 1;
        ProfileAssistant.main.SaveUserInventory();
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0} lost", LevelProfile.main.level);
        SendLevelStatistics(AnalyticsLevelInfo.LevelFinishType.Loss);
        DropBooster();
        FieldAssistant.main.ClearField();
        LevelList.ShowPage(true);
    }

    /// <summary>
    /// Forgets the level being played.
    /// </summary>
    public static void Reset()
    {
        LevelProfile.main = null;
    }

    /// <summary>
    /// Forgets what the last level left for the map to show.
    /// </summary>
    public void ResetTempGameParams()
    {
        ObjectsToCheck.Clear();
    }

    /// <summary>
    /// The cheat: the level being played is won at once.
    /// </summary>
    public void YouWinHack()
    {
        StopAllCoroutines();
        isPlaying = false;
        targetRoutineIsOver = true;
        Win();
    }

    /// <summary>
    /// Saves the stage won and, when the level was the current one of its path and the next one
    /// is open, makes the next one current. The session takes the reward the level carried on the
    /// map, and on a first win the booster it gives (into the profile); the map then shows them:
    /// the reward window, and the booster's after the reward has flown; then the new current level.
    /// </summary>
    void Win()
    {
        LevelProfile level = LevelProfile.main;
        UserProfile profile = ProfileAssistant.main.local_profile;
        LevelInfo info = profile.levels[level.level];
        bool firstWin = info.Stage == 0;
        Level wonLevel;
        collectedReward = null;
        if (Level.all.TryGetValue(level.level, out wonLevel))
        {
            collectedReward = wonLevel.RewardPrefab;
            wonLevel.RewardPrefab = null;
        }
        // A quest building's reward, won on its character's level, completes the quest: back on
        // the map, after the reward has flown to it, the building is bought (QuestBuilding.CheckState).
        if (collectedReward != null && LevelMap.main.mapBuildings.Find(x => x.name == collectedReward.Name) is QuestBuilding)
            profile.buildings[collectedReward.Name].Completed = true;
        RewardBoosterPrefabInfo booster;
        collectedBoosterReward = firstWin && BoosterRewards.TryGetValue(level.level, out booster) ? booster : null;
        if (collectedBoosterReward != null)
            profile[collectedBoosterReward.BoosterID] += collectedBoosterReward.Quantity;
        info.Stage = Mathf.Max(info.Stage, level.stageNumber + 1);
        if (level.LevelType == LevelMapType.Altar)
        {
            // The character the level was started from has its quest done: back at Show, the map
            // moves it on (AltarBuilding.CheckState).
            profile.buildings[level.AltarBuildingName].Completed = true;
            LevelMap.main.mapBuildings.Find(x => x.name == level.AltarBuildingName).State = (int)AltarState.Show;
        }
        profile.score[level.level] = Mathf.Max(profile.GetScore(level.level), score);
        if (profile.CurrentLevelIndexer[level.path] == level.levelNumber && level.levelNumber < profile.LastOpenLevelIndexer[level.path])
        {
            profile.CurrentLevelIndexer[level.path] = level.levelNumber + 1;
            if (level.path == 0 && LevelMap.main && LevelButton.FindLevelButton(0, level.levelNumber + 1))
                MapEventAssistant.main.AddEvent(MapEventNames.ShowCurrentLevel, ShowCurrentLevel, 9, autoLaunch: false);
        }
        ProfileAssistant.main.SaveUserInventory();
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0} won, stage {1}", level.level, info.Stage);
        SendLevelStatistics(AnalyticsLevelInfo.LevelFinishType.Win);
        CountWinInAchievements(level.world.ToString());
        DropBooster();

        MapEventAssistant.main.AddEvent(MapEventNames.RewardLevelCommonWindow, ShowRewardWindow, autoLaunch: false);
        if (collectedBoosterReward != null)
            MapEventAssistant.main.AddEvent(MapEventNames.RewardLevelBoosterWindow, ShowBoosterWindow, 5, autoLaunch: false);
        MapEventAssistant.main.AddEvent(MapEventNames.GameFinish, CheckGameFinish, 11, autoLaunch: false);
        // Won from the map (the cheat), the map never left: the events start as on the map's
        // return; won on the field, the map comes back.
        if (LevelMap.main && LevelMap.main.isActiveAndEnabled && MapEventAssistant.main.CurrentEvent == MapEventNames.None)
            MapEventAssistant.main.NextEvent();
        if (FieldAssistant.main.FieldAppeared)
        {
            FieldAssistant.main.ClearField();
            LevelList.ShowPage(true);
        }
    }

    /// <summary>
    /// The achievements a win feeds: the levels passed, the wins, what the level collected and the
    /// world's every-level-passed ones.
    /// </summary>
    void CountWinInAchievements(string world)
    {
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.PassDifferentLevels, string.Empty, string.Empty, 1);
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.PassOneLevel, string.Empty, string.Empty, 1);
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.CollectResources, string.Empty, string.Empty, buildingInventory.inventory);
        foreach (achievTypes type in new[] { achievTypes.SecAllLevels1Time, achievTypes.SecAllLevels2Time, achievTypes.SecAllLevels3Time })
            AchievAssistant.main.ChangeAchievState(achievGlobalTypes.WorldSecondary, type, string.Empty, world, 1);
    }

    /// <summary>
    /// After the win's windows: the won level may have been the world's last part.
    /// </summary>
    void CheckGameFinish()
    {
        MapEventAssistant.main.RemoveEvent(MapEventNames.GameFinish);
        GameFinishChecker.CheckGameCompletion();
    }

    void ShowRewardWindow()
    {
        string page = GameVariant.main.AlchemistWinAward ? "AlchemistWinAward" : "WinAward";
        UIAssistant.main.ShowPage(page);
        UIAssistant.main.GetCPanelByName(page).GetComponent<WinAwardPopup>().UpdateContent();
    }

    /// <summary>
    /// After the win's rewards the map shows the level the win made current as the open-levels
    /// flow does (OpenLevelHelper's GoToCurrentLevel, from a copy of the profile at the won level):
    /// the camera goes to it, its button unlocks and the avatar moves on.
    /// </summary>
    void ShowCurrentLevel()
    {
        ProfileAssistant.main.CopyProfileToTemp();
        ProfileAssistant.main.TempProfileUsed = true;
        ProfileAssistant.main.local_profile.current_level--;
        OpenLevelHelper helper = LevelMap.main.GetComponent<OpenLevelHelper>();
        if (!helper)
            helper = LevelMap.main.gameObject.AddComponent<OpenLevelHelper>();
        helper.SendMessage("GoToCurrentLevel");
    }

    void ShowBoosterWindow()
    {
        UIAssistant.main.ShowPage("WinAwardBooster");
        UIAssistant.main.GetCPanelByName("WinAwardBooster").GetComponent<WinAwardBoosterPopup>().UpdateContent();
    }

    /// <summary>
    /// Gives what the session collected to the profile (the coins roll on the HUD, from the
    /// count it shows before the refresh); the session starts collecting anew.
    /// </summary>
    public void GiveCollectedItems()
    {
        CounterIncrementer.FindAndIncrementCounters(IconFlyer.FlyerType.Gold, buildingInventory["seed"]);
        foreach (KeyValuePair<string, int> item in buildingInventory.inventory)
            ProfileAssistant.main.local_profile[item.Key] += item.Value;
        buildingInventory = new InventoryContainer();
        ProfileAssistant.main.SaveUserInventory();
        ItemCounter.RefreshAll();
    }

    /// <summary>
    /// The level ends, won or lost: the moves or seconds it took and the goals met join its
    /// statistics, which go to the game's analytics.
    /// </summary>
    void SendLevelStatistics(AnalyticsLevelInfo.LevelFinishType finishType)
    {
        AnalyticsLevelInfo info = AnalyticsAssistant.main ? AnalyticsAssistant.main.LevelInfo : null;
        if (info == null)
            return;
        info.SetVictory(finishType);
        if (LevelProfile.main.realLimitation == Limitation.Moves)
            info.SetMovesMade(movesCount);
        if (LevelProfile.main.realLimitation == Limitation.Time)
            info.SetSpendTimeInTimeLevel(Mathf.CeilToInt(timeLeft));
        foreach (FieldTarget target in LevelProfile.main.targets)
            if (finishType == AnalyticsLevelInfo.LevelFinishType.Win || target == FieldTarget.Color && countOfEachTargetCount.All(x => x <= 0))
                info.TargetReached(target, null);
        info.SetResourcesReached();
        AnalyticsAssistant.main.SendLevelInfo();
    }

    /// <summary>
    /// The booster picked on the field and not used is dropped when the level ends, as its own
    /// end drops it: its button lights off and the player's swap comes back.
    /// </summary>
    void DropBooster()
    {
        foreach (BoosterButton button in BaseUI.GetComponentsInChildren<BoosterButton>(true))
            if (button.logic.gameObject.activeSelf && button.logic is IBoosterLogic logic)
            {
                logic.FinishingBoosterLogic();
                logic.gameObject.SetActive(false); // some leave that to a coroutine, which a hidden field can't run
            }
    }

    /// <summary>
    /// Each block beside the lines' chips that a match beside it crushes is hit once.
    /// </summary>
    void HitBlocksBeside(List<Solution> solutions)
    {
        List<IBlock> blocks = new List<IBlock>();
        foreach (Chip chip in solutions.SelectMany(x => x.chips))
            foreach (Side side in Berry.Utils.Utils.straightSides)
            {
                Slot near = chip.slot ? chip.slot[side] : null;
                if (near && near.block && near.block.CanBeCrushedByNearSlot && !near.block.destroying && !blocks.Contains(near.block))
                    blocks.Add(near.block);
            }
        foreach (IBlock block in blocks)
            block.Hit(false);
    }

    /// <summary>
    /// No swap makes a line: the no-moves notice shows and the chips that may be shuffled change
    /// places until a swap makes one and no line is ready-made.
    /// </summary>
    void Shuffle()
    {
        DebugHelper.Log(DebugName.SessionAssistant, "No moves: the field is shuffled");
        if (AnalyticsAssistant.main && AnalyticsAssistant.main.LevelInfo != null)
            AnalyticsAssistant.main.LevelInfo.SetShuffleCount();
        ShuffleText notice = FindObjectOfType<ShuffleText>();
        if (notice)
            notice.ShowNoMovesAndShuffle();
        List<Slot> slots = Slot.all.Values.Where(x => x.chip && !x.block && x.chip.logic.CanShuffle && x.chip.FreeForCatch).ToList();
        List<Chip> chips = slots.Select(x => x.chip).ToList();
        for (int attempt = 0; attempt < 100; attempt++)
        {
            List<Chip> order = chips.OrderBy(x => Random.value).ToList();
            for (int i = 0; i < slots.Count; i++)
                slots[i].chip = order[i];
            if (FindMoves().Count > 0 && FindSolutions(true).Count == 0)
                break;
        }
    }

    /// <summary>
    /// The power-ups launched onto the field go off once they have landed in their slots.
    /// </summary>
    public void CollapsePowerupsAndContinue(List<Chip> powerUps, bool waitForField)
    {
        StartCoroutine(CollapsePowerupsRoutine(powerUps));
    }

    IEnumerator CollapsePowerupsRoutine(List<Chip> powerUps)
    {
        while (powerUps.Any(x => x && x.IsMoving))
            yield return null;
        foreach (Chip chip in powerUps.Where(x => x))
            chip.DestroyChip();
    }

    /// <summary>
    /// The chips a swap mixes, by priority, and the message each takes.
    /// </summary>
    static readonly string[] mixTypes = { "Plasma", "Paint", "Ladybird" };
    static readonly string[] mixMessages = { "PlasmaMix", "PaintMix", "LadybirdsMix" };

    /// <summary>
    /// Of two swapped chips, the special one that mixes them, or null.
    /// </summary>
    Chip GetMixer(Chip a, Chip b)
    {
        int ia = System.Array.IndexOf(mixTypes, a.chipType), ib = System.Array.IndexOf(mixTypes, b.chipType);
        if (ia < 0 && ib < 0)
            return null;
        return ia >= 0 && (ib < 0 || ia <= ib) ? a : b;
    }

    void Mix(Chip mixer, Chip from, Chip to)
    {
        Chip secondary = mixer == from ? to : from;
        mixer.SendMessage(mixMessages[System.Array.IndexOf(mixTypes, mixer.chipType)],
            new MixMessage { Secondary = secondary, ChipFrom = from, ChipTo = to, EffectKey = mixer.chipType + secondary.chipType });
    }

    /// <summary>
    /// A line of four makes a ladybird, of five or more a paint chip, in the line's colour at its
    /// centre: in place of the simple chip nearest to it, as a special chip there goes off in its slot.
    /// </summary>
    void MakePowerup(Solution solution, Chip center)
    {
        string type = solution.chips.Count >= 5 ? "Paint" : solution.chips.Count == 4 ? "Ladybird" : null;
        center = solution.chips.Where(x => x.chipType == "SimpleChip" && x.slot)
            .OrderBy(x => Mathf.Abs(solution.chips.IndexOf(x) - solution.chips.Count / 2)).FirstOrDefault();
        if (type == null || !center)
            return;
        Chip bomb = FieldAssistant.main.GetNewBomb(center.slot.coord, type, center.transform.position, solution.id);
        if (bomb)
            TrailerAssistant.TryReplaceTrailers(center.logic, bomb.logic);
        ScoreAssistant.main.SetScoreForCreation(type, center.transform.position, solution.id);
    }

    public void StopHintFlashing()
    {
    }

    /// <summary>
    /// The ladybirds sitting on the field.
    /// </summary>
    public List<Ladybird> FindBirdsOnDesk()
    {
        return Slot.all.Values.Where(x => x.chip && !x.chip.destroying && x.chip.logic is Ladybird).Select(x => (Ladybird)x.chip.logic).ToList();
    }

    /// <summary>
    /// The number of chips of each colour on the field (by chip id), the most first.
    /// </summary>
    public Dictionary<int, int> FindMaxColors()
    {
        return Slot.all.Values.Where(x => x.chip && x.chip.IsColored() && !x.chip.destroying).GroupBy(x => x.chip.id)
            .OrderByDescending(x => x.Count()).ToDictionary(x => x.Key, x => x.Count());
    }

    /// <summary>
    /// A time bomb's timer ran out: with a sapper in the profile the time bomb popup offers it,
    /// else the level is lost.
    /// </summary>
    public void TimeBombExploded()
    {
        if (!isPlaying)
            return;
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Level {0}: the time bomb went off", LevelProfile.main.level);
        StopAllCoroutines();
        isPlaying = false;
        if (ProfileAssistant.main.local_profile["sapper"] > 0)
        {
            // The swap that set the bomb off is stopped with the rest: its chips are freed as its
            // end frees them, so the level can go on.
            foreach (Chip chip in Chip.busyList.ToArray())
                chip.busy = false;
            CriticalOperation = swaping = mSwapByPlayer = false;
            StartCoroutine(TimeBombPopupRoutine());
            return;
        }
        limitationRoutineIsOver = true;
        Lose();
    }

    /// <summary>
    /// The time bombs on the field.
    /// </summary>
    public List<TimeBomb> FindTimeBombs()
    {
        return Slot.all.Values.Where(x => x.chip && x.chip.logic is TimeBomb).Select(x => (TimeBomb)x.chip.logic).ToList();
    }

    /// <summary>
    /// The special chips on the field, those going too.
    /// </summary>
    public List<Chip> FindPowerups()
    {
        return Slot.all.Values.Where(x => x.chip && x.chip.chipType != "SimpleChip").Select(x => x.chip).ToList();
    }

    /// <summary>
    /// The timer stands still while a freeze booster runs.
    /// </summary>
    public bool timeIsFreeze;

    /// <summary>
    /// Set while the level's end is being played out.
    /// </summary>
    public bool finishGameActivated;

    /// <summary>
    /// The level goes on after its limit or a time bomb stopped it: the session's watch starts again.
    /// </summary>
    public void Continue()
    {
        isPlaying = true;
        limitationRoutineIsOver = false;
        StopAllCoroutines();
        StartCoroutine(SessionRoutine());
    }

    /// <summary>
    /// A collected goal chip flies from its slot to its colour's goal cell, whose counter changes
    /// when it lands.
    /// </summary>
    void LaunchTargetFlyer(Chip chip)
    {
        GameObject flyer = PoolManager.main.GetObject("TargetFlyer");
        if (!flyer)
            return;
        flyer.transform.position = chip.transform.position;
        flyer.GetComponent<FieldObjectUIFlyer>().Launch(Chip.chipTypes[chip.id] + "Target");
    }

    /// <summary>
    /// Set while the start-level boosters are flying onto the field: the tutorial waits for them.
    /// </summary>
    public bool NeedDelayCutScene;

    /// <summary>
    /// The sugar drops on the field.
    /// </summary>
    public List<SugarChip> FindSugar()
    {
        return Slot.all.Values.Where(x => x.chip && x.chip.logic is SugarChip).Select(x => (SugarChip)x.chip.logic).ToList();
    }

    /// <summary>
    /// A line with chips on jam spreads it where its chips go: the jam most of them sit on.
    /// </summary>
    void SpreadJam(Solution solution)
    {
        string jam = solution.chips.Select(x => Jam.GetType(x.slot)).Where(x => x != string.Empty)
            .GroupBy(x => x).OrderByDescending(x => x.Count()).Select(x => x.Key).FirstOrDefault();
        if (jam != null)
            foreach (Chip chip in solution.chips)
                chip.jamType = jam;
    }

    /// <summary>
    /// The game's end after a time bomb went off: the time bomb popup (a map event) offers the
    /// sapper, which resumes the level (ZXBoosterSapper.BoosterActivateInGameEnd); the popup left
    /// otherwise loses the level.
    /// </summary>
    IEnumerator TimeBombPopupRoutine()
    {
        finishGameActivated = true;
        MapEventAssistant.main.AddEvent(MapEventNames.TimeBombPopup, () => UIAssistant.main.ShowPage("TimeBombPopup"));
        while (MapEventAssistant.main.CurrentEvent != MapEventNames.TimeBombPopup || UIAssistant.main.GetCurrentPage() == "TimeBombPopup")
            yield return null;
        MapEventAssistant.main.RemoveEvent(MapEventNames.TimeBombPopup);
        finishGameActivated = false;
        limitationRoutineIsOver = true;
        Lose();
    }
}
