/*
 * Plays level 8's tutorial cut scene: its bubbles, fog and swap hand, the locking of every swap
 * but the taught one, the free booster step, Skip, and the option to turn level tutorials off.
 * PlayLevelEight keeps the run in a field so that Dispose, which xUnit calls after each test, can
 * skip a cut scene left running and clear the free boosters. Tests read the girl's bubble through
 * tree dumps and the cut scene's state through CutScene.main.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTutorialTests : IDisposable
{
    /// <summary>
    /// Dumping the bubble prints the tutorial's current line of text.
    /// </summary>
    const string Bubble = "tree Game/CutScene/Characters/Girl/Bubble";
    // Level 8 (world 2, at the map point 4, 0) teaches the swap of (2,2) and (3,2), the goals and the
    // colour whizzbang on (2,4); the drag of (2,1) to (2,2) would make a line too, but (2,1) is locked.
    const string TaughtSwap = "drag 2 2 3 2";
    const string LockedSwap = "drag 2 1 2 2";

    /// <summary>
    /// PlayLevelEight sets this field, and a restart replaces it, so Dispose acts on the last run.
    /// </summary>
    GameRun run;

    /// <summary>
    /// World 2 open with level 8 current, three lives, and level 8's Play pressed.
    /// </summary>
    GameRun PlayLevelEight(string prefs = "")
    {
        // The fog quads of games that earlier tests left behind count still; the fog waits for none.
        FogOfWarAlphaPositioner.QuadObjectsCount = 0;
        // Map 2 is current, levels up to 8 are open and level 8 is current. A caller's prefs come
        // first and must end in a comma.
        run = GameRun.WithPrefs("{" + prefs + "\"Profile_UserID\": \"\", \"Profile_CurrentMap\": 2, \"Profile_Worlds\": \"{\\\"1\\\":{\\\"State\\\":3},\\\"2\\\":{\\\"State\\\":1}}\", " +
            "\"Profile_CurrentLevel\": \"{\\\"0\\\":8}\", \"Profile_OpenLevel\": \"{\\\"0\\\":8}\", \"Profile_Inventory\": \"[{},{\\\"life\\\":3}]\"}");
        run.Do("wait 3", "touch 4 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 2");
        return run;
    }

    // The tutorial's statics (the swap filter, the free booster) outlive the game: a test that stops
    // in the middle skips the rest.
    public void Dispose()
    {
        if (CutScene.IsPlaying)
            run.Do("click Game/CutScene/Skip", "wait 2");
        // The boosters are cleared even after a skip, because the skip itself hands out the
        // booster, as the Skip test shows.
        BoosterList.freeBoosters.Clear();
    }

    [Fact]
    public void TheTutorialShowsTheSwapLocksTheRestWaitsForTheMoveAndContinueGoesOn()
    {
        PlayLevelEight();
        Assert.True(CutScene.IsPlaying);
        string shown = run.Do("tree Game/CutScene", Bubble);
        Assert.Contains("  SwapHand\n", shown.Replace("\r", ""));
        Assert.Contains("\"Swap these two chips to make lines\"", shown);
        // The active fog quads light exactly the two taught slots, in that order.
        Assert.Equal(new[] { "Slot_2_2", "Slot_3_2" }, CutScene.main.quadItemList.Where(x => x.activeSelf).Select(x => x.GetComponent<FogOfWarAlphaPositioner>().dungeonCharacter.name));

        // The locked swap must not count, so the moves stay at 20.
        run.Do(LockedSwap, "wait 1");
        Assert.Equal(20, SessionAssistant.main.movesCount);
        Assert.Contains("Swap (2, 2)-(3, 2): 19 moves left", run.Do(TaughtSwap, "wait 3"));
        string goals = run.Do(Bubble, "tree Game/CutScene");
        Assert.Contains("\"Collect the red chips: the goal shows how many are left\"", goals);
        // In the goals step, the UI fog mirrors the Targets panel.
        Assert.Contains("UIFog [Image, MirrorTransform, ZXCutScMirrorScaleUI]", goals);
        Assert.Equal("Targets", CutScene.main.UIFog.GetComponent<MirrorTransform>().SourceObj.name);

        Assert.Contains("\"Here is a free colour whizzbang: press it\"", run.Do("click Game/CutScene/Continue", "wait 1", Bubble));
    }

    [Fact]
    public void TheBoosterStepGivesItsBoosterFreeAndLetsOnlyItsButtonBePressed()
    {
        PlayLevelEight();
        run.Do(TaughtSwap, "wait 3", "click Game/CutScene/Continue", "wait 1");
        Assert.True(BoosterList.isFreeBooster("colorWhizzbang"));
        // During the booster step, other boosters' buttons are locked: clicking nuclearBomb prints
        // nothing about it.
        Assert.DoesNotContain("No booster nuclearBomb", run.Do("click Game/UI/Field/Boosters/nuclearBomb"));

        Assert.Contains("\"Now tap the lit chip: every chip of its colour goes\"", run.Do("click Game/UI/Field/Boosters/colorWhizzbang", "wait 1", Bubble));
        FieldObjectTests.Settle(run); // the booster takes a tap once the falling lines are over
        // A touch away from the lit chip at (2,4) is ignored and the bubble stays. Touching (2,4)
        // uses the booster, and the profile's stock reads 0.
        string outside = run.Do("touch 0 0", "wait 1", Bubble);
        Assert.DoesNotContain("Booster used", outside);
        Assert.Contains("\"Now tap the lit chip", outside);
        string used = run.Do("touch 2 4", "wait 3", Bubble);
        Assert.Contains("Booster used: colorWhizzbang", used);
        Assert.Contains("\"Well done! Now play on your own\"", used);
        Assert.Equal(0, ProfileAssistant.main.local_profile["colorWhizzbang"]);

        run.Do("click Game/CutScene/Continue", "wait 2");
        Assert.False(CutScene.IsPlaying);
        // Once the cut scene ends, the lock lifts and nuclearBomb answers that none is owned.
        Assert.Contains("No booster nuclearBomb", run.Do("click Game/UI/Field/Boosters/nuclearBomb"));
    }

    [Fact]
    public void HidePointersHidesTheFingerForLineAsItDoesTheOtherPointers()
    {
        PlayLevelEight().Do(TaughtSwap, "wait 3"); // the goals' step: the field's HUD shows
        Transform finger = CutScene.main.pointerFingerForLine;
        foreach (var action in new[] { CutScene.ActionType.ShowIndicator, CutScene.ActionType.HidePointers })
        {
            // ShowIndicator runs first, with the finger hidden, and shows it; HidePointers must
            // then hide it again.
            Assert.Equal(action == CutScene.ActionType.HidePointers, finger.gameObject.activeSelf);
            // Run is started as a coroutine with a scenario action whose params name the Targets
            // panel and FingerForLine; half a second of frames lets it act.
            CutScene.main.StartCoroutine(CutScene.main.Run(new ScenarioAction { actionType = action, param = new[] { "Game/UI/Field/Targets", "", "FingerForLine" } }));
            run.Do("wait 0.5");
        }
        Assert.False(finger.gameObject.activeSelf);
    }

    [Fact]
    public void SkipEndsTheTutorialGivesTheBoosterOfALaterStepAndLeavesTheFieldPlayable()
    {
        PlayLevelEight();
        // The boosters are cleared first, so a free booster found afterwards comes from the skip.
        BoosterList.freeBoosters.Clear();
        run.Do("click Game/CutScene/Skip", "wait 2");
        Assert.False(CutScene.IsPlaying);
        Assert.Contains("not active: Game/CutScene", run.Do("tree Game/CutScene"));
        Assert.True(BoosterList.isFreeBooster("colorWhizzbang"));
        // After the skip, the once-locked swap counts.
        Assert.Contains("Swap (2, 1)-(2, 2): 19 moves left", run.Do(LockedSwap, "wait 1"));
        Assert.Contains("No booster nuclearBomb", run.Do("click Game/UI/Field/Boosters/nuclearBomb"));
    }

    [Fact]
    public void TheConfirmationsCancelRestoresWhatWasClickableAndOkTurnsLevelTutorialsOff()
    {
        PlayLevelEight();
        run.Do("click Game/CutScene/TurnOffLevelTutorials");
        Assert.Equal("CutSceneTurnOffConfirmation", UIAssistant.main.GetCurrentPage());
        // The UI is clickable while the confirmation is open. Cancel turns that back off, and the
        // booster lock stays.
        Assert.True(CutScene.main.GetUIClickable());
        run.Do("click Game/UI/CutSceneTurnOffConfirmation/Cancel", "wait 1");
        Assert.False(CutScene.main.GetUIClickable());
        Assert.DoesNotContain("No booster nuclearBomb", run.Do("click Game/UI/Field/Boosters/nuclearBomb"));

        // OK stores Profile_LevelTutorShowing as 0.
        string off = run.Do("click Game/CutScene/TurnOffLevelTutorials", "click Game/UI/CutSceneTurnOffConfirmation/OK", "prefs Profile_LevelTutorShowing");
        Assert.Contains("Profile_LevelTutorShowing = 0", off);
        Assert.Equal("Field", UIAssistant.main.GetCurrentPage());
        run.Do("click Game/CutScene/Skip", "wait 2");
        // Quit saves the profile, so the next run on the same file reads the setting.
        run.Quit();

        run = new GameRun(run.PrefsFile);
        run.Do("wait 3", "touch 4 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 2");
        // With tutorials off, level 8 starts with no cut scene and no free booster, and every swap
        // is open.
        Assert.Equal(8, LevelProfile.main.level);
        Assert.False(CutScene.IsPlaying);
        Assert.False(BoosterList.isFreeBooster("colorWhizzbang"));
        Assert.Contains("Swap (2, 1)-(2, 2): 19 moves left", run.Do(LockedSwap, "wait 1"));
    }
}
