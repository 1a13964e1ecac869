/*
 * End-to-end checks of the daily bonus, the mailbox, friend gifts, sign-in, leaderboards and
 * sharing. Each test drives a GameRun with script commands through Do and asserts on the text Do
 * returns: object trees, saved prefs values and log lines. Live state is also read straight from
 * ProfileAssistant.main, SessionAssistant.main and GameServer. A restart is made by calling Quit
 * and starting a new GameRun on the same PrefsFile.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MailTests
{
    /// <summary>
    /// Hierarchy path of the daily bonus window. The tests append children such as /OK to it, and
    /// expect "not active: " plus this path when the window is hidden.
    /// </summary>
    const string Bonus = "Game/UI/win_DailyBonus";

    /// <summary>
    /// A start whose saved PlayerPrefs and game server's data are the JSON given.
    /// </summary>
    static GameRun WithServer(string prefs, string server)
    {
        // GetTempFileName makes an empty file with a fresh name, so each call gets its own prefs.
        // The server JSON is written beside it under the same name plus .server, while GameRun is
        // handed only the prefs path.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, prefs);
        File.WriteAllText(file + ".server", server);
        return new GameRun(file);
    }

    [Fact]
    public void ADayLaterTheDailyBonusOpensGivesTheChestAndMovesTheStreakOnAndTheNextStartKeepsIt()
    {
        GameRun first = new GameRun();
        // A fresh start records the bonus with PassedDays 0. A second start on the same file on
        // the same day must leave the window hidden.
        Assert.Contains("\"PassedDays\":0", first.Do("wait 3", "prefs Profile_RecievedDailyBonus"));
        first.Quit();
        GameRun sameDay = new GameRun(first.PrefsFile);
        Assert.Contains("not active: " + Bonus, sameDay.Do("wait 3", "tree " + Bonus));
        // The clock is moved 24 on before quitting, so the third start comes a day after the bonus
        // was recorded.
        sameDay.Do("clock 24");
        sameDay.Quit();

        GameRun dayLater = new GameRun(first.PrefsFile);
        try
        {
            string shown = dayLater.Do("wait 3", "tree " + Bonus);
            Assert.Contains("RedCheast [Image] <Chest1>", shown);
            Assert.Contains("Count [TextMeshProUGUI] \"100\"", shown);

            // The first OK takes the day's 100 and moves PassedDays from 0 to 1. The second OK
            // closes the window, and the coin counter then reads that 100.
            string opened = dayLater.Do("click " + Bonus + "/OK", "wait 1", "prefs Profile_RecievedDailyBonus");
            Assert.Contains("\"PassedDays\":1", opened);
            string closed = dayLater.Do("click " + Bonus + "/OK", "wait 1", "tree " + Bonus, "tree Game/UI/LevelListUI/Coins", "tree Game/UI/LevelListUI/DailyBonusTime");
            Assert.Contains("not active: " + Bonus, closed);
            Assert.Contains("\"100\"", closed);
            // The countdown to the next day's bonus.
            Assert.Matches("DailyBonusTime [^\n]*\"\\d+:\\d\\d:\\d\\d\"", closed);

            // The profile is written on quit: the next start has the coins and the countdown.
            dayLater.Quit();
            string next = new GameRun(first.PrefsFile).Do("wait 3", "tree Game/UI/LevelListUI");
            Assert.Contains("Coins [TextMeshProUGUI, ItemCounter, CounterIncrementer, FlyerTarget] \"100\"", next);
            Assert.Matches("DailyBonusTime [^\n]*\"\\d+:\\d\\d:\\d\\d\"", next);
        }
        finally
        {
            // ClockOffset is static and outlives every GameRun. Zeroing it in finally keeps a
            // shifted clock out of later tests even when an assertion throws.
            EngineHost.ClockOffset = TimeSpan.Zero;
        }
    }

    [Fact]
    public void TheMailboxTakesAGiftUnlessLivesAreFullAndAnswersAWish()
    {
        // Lives start at 2 with a limit of 5. Profile_Inventory is a JSON array whose second
        // object holds the item counts.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_LifeLimit\": 5, \"Profile_Inventory\": \"[{},{\\\"life\\\":2}]\"}");
        string inbox = run.Do("wait 2", "click Game/UI/LevelListUI/Mail", "wait 0.5", "tree Game/UI/Mail/In");
        Assert.Contains("Title [TextMeshProUGUI] \"Anna\"", inbox);
        Assert.Contains("Title [TextMeshProUGUI] \"Clara\"", inbox);

        // Accepting the first gift raises lives from 2 to 3, removes its row and deletes request
        // r1 from the server.
        string taken = run.Do("click Game/UI/Mail/In/Area/GiftLife(Clone)/Ok", "wait 0.5", "tree Game/UI/Mail/In");
        Assert.DoesNotContain("\"Anna\"", taken);
        Assert.Equal(3, ProfileAssistant.main.local_profile["life"]);
        Assert.DoesNotContain(GameServer.Requests, x => x.id == "r1");

        // With lives at the limit of 5, the next gift is not taken, so request r2 stays on the
        // server.
        ProfileAssistant.main.local_profile["life"] = 5;
        run.Do("click Game/UI/Mail/In/Area/GiftLife(Clone)/Ok", "wait 0.5");
        Assert.Contains(GameServer.Requests, x => x.id == "r2");

        string wishes = run.Do("click Game/UI/Mail/Tabs/OutTab", "tree Game/UI/Mail/Out", "click Game/UI/Mail/Out/Area/WishLife(Clone)/Ok", "wait 0.5");
        Assert.Contains("Title [TextMeshProUGUI] \"Boris\"", wishes);
        Assert.DoesNotContain(GameServer.Requests, x => x.id == "r3");
    }

    [Fact]
    public void GiftsOfMovesAndCoinsHaveTheirRowsAndAcceptingAddsThem()
    {
        // One friend and two gift requests, one of moves and one of seed. Each gift type must get
        // its own row, GiftMove or GiftSeed.
        GameRun run = WithServer("{\"Profile_UserID\": \"\"}", "{\"friends\": [{\"id\": \"fb_anna\", \"name\": \"Anna\"}], \"requests\": [" +
            "{\"id\": \"m1\", \"friend\": \"fb_anna\", \"type\": \"Gift\", \"gift\": \"move\"}, {\"id\": \"s1\", \"friend\": \"fb_anna\", \"type\": \"Gift\", \"gift\": \"seed\"}], \"sent\": []}");
        string inbox = run.Do("wait 2", "click Game/UI/LevelListUI/Mail", "wait 0.5", "tree Game/UI/Mail/In/Area");
        Assert.Contains("GiftMove(Clone) [MailRequest]", inbox);
        Assert.Contains("GiftSeed(Clone) [MailRequest]", inbox);

        // Accepting both adds 1 move and 100 seed to a profile that had none, and leaves no
        // requests on the server.
        run.Do("click Game/UI/Mail/In/Area/GiftMove(Clone)/Ok", "click Game/UI/Mail/In/Area/GiftSeed(Clone)/Ok", "wait 0.5");
        Assert.Equal(1, ProfileAssistant.main.local_profile["move"]);
        Assert.Equal(100, ProfileAssistant.main.local_profile["seed"]);
        Assert.Empty(GameServer.Requests);
    }

    [Fact]
    public void ADayAfterTheLastExtraMovesGiftThePromptOpensAndTheTimeIsSaved()
    {
        // The saved move gift has a quantity of 0 and an old first-gift time. After start the
        // prompt must be open, and the saved entry must no longer hold that old time.
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_TransmittedGift\": \"{\\\"move\\\":{\\\"Id\\\":\\\"move\\\",\\\"Quantity\\\":0,\\\"FirstGiftTime\\\":\\\"2020-01-01T00:00:00\\\"}}\"}");
        string prompt = run.Do("wait 3", "tree Game/UI/ExtraMovesGift", "prefs Profile_TransmittedGift");
        Assert.Contains("Title [TextMeshProUGUI] \"Anna\"", prompt);
        Assert.Contains("\"move\":{\"Id\":\"move\"", prompt);
        Assert.DoesNotContain("2020-01-01", prompt);
    }

    [Fact]
    public void ExtraMovesGoToTheFriendsPickedOnly()
    {
        GameRun run = new GameRun();
        run.Do("wait 2");
        UIAssistant.main.ShowPage("ExtraMovesGift");
        string page = run.Do("wait 0.2", "tree Game/UI/ExtraMovesGift");
        Assert.Contains("Title [TextMeshProUGUI] \"Boris\"", page);

        // Only the first friend cell is picked, so exactly one move gift goes out, to that friend,
        // even though a second friend is listed. Sending returns to the level list.
        run.Do("click Game/UI/ExtraMovesGift/Area/FriendCell(Clone)/Picked", "click Game/UI/ExtraMovesGift/Send", "wait 0.5");
        Assert.Single(GameServer.Sent);
        Assert.Equal("fb_anna", GameServer.Sent[0].friend);
        Assert.Equal("move", GameServer.Sent[0].gift);
        Assert.Contains("LevelList [CPanel", run.Do("tree Game/UI"));
    }

    [Fact]
    public void SigningInShowsTheNameAndGivesTheFirstLoginRewardOnce()
    {
        GameRun run = new GameRun();
        // Connecting shows the account name and grants 200 seed. Disconnecting and connecting
        // again must leave the inventory at 200, so the reward is paid once.
        string signedIn = run.Do("wait 2", "click Game/UI/LevelListUI/Facebook", "click Game/UI/Facebook/Connect", "wait 1.5", "tree Game/UI/Facebook", "prefs Profile_Inventory");
        Assert.Contains("Name [TextMeshProUGUI] \"Sasha\"", signedIn);
        Assert.Contains("Profile_Inventory = [{},{\"seed\":200}]", signedIn);

        string again = run.Do("click Game/UI/Facebook/Disconnect", "click Game/UI/Facebook/Connect", "wait 1.5", "prefs Profile_Inventory");
        Assert.Contains("Profile_Inventory = [{},{\"seed\":200}]", again);
        Assert.Equal(FacebookMode.Online, Online.main.mode);
    }

    [Fact]
    public void ALevelsLeaderboardSortsThePlayersByScoreAndTheHeartSendsALife()
    {
        GameRun run = GameRun.WithPrefs("{\"Profile_UserID\": \"\", \"Profile_Score\": \"{\\\"1\\\":1000}\"}");
        string board = run.Do("wait 2", "touch 0 0", "wait 2", "tree Game/UI/LevelSelectedPopUp/Scroll/LeaderBoard");
        // The regex fixes the board order: a name, the score 1000 after it, then the next friend.
        // The third friend must not be listed.
        Assert.Matches("Name [^\\n]*\"Anna\"[\\s\\S]*Score [^\\n]*\"1000\"[\\s\\S]*Name [^\\n]*\"Boris\"", board);
        Assert.DoesNotContain("Clara", board);

        run.Do("click Game/UI/LevelSelectedPopUp/Scroll/LeaderBoard/LeaderBoardItem(Clone)/SendLife", "wait 1");
        Assert.Contains(GameServer.Sent, x => x.friend == "fb_anna" && x.type == "Gift" && x.gift == "life");
    }

    [Fact]
    public void AWonLevelSavesItsBestScoreAndTheNewBestMarkShowsOnlyWhenItTopsTheBoard()
    {
        // Level 2 is current and level 3 open. The loop runs these prefs twice: once with no level
        // 2 score, and once with a saved 1000000 that one win is expected not to reach.
        string prefs = "{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":2}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", " +
            "\"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\"";
        foreach (bool beaten in new[] { true, false })
        {
            GameRun run = GameRun.WithPrefs(prefs + (beaten ? "" : ", \"Profile_Score\": \"{\\\"2\\\":1000000}\"") + "}");
            run.Do("wait 3", "touch 2 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1", "drag 2 2 3 2");
            run.WaitUntil(SessionAssistant.main.LevelIsOver); // falling lines may hold the win back
            run.Do("wait 3", "click Game/UI/WinAward/OK", "wait 6");
            int score = SessionAssistant.main.score;
            // In the beaten pass the stored best is this session's score; otherwise the saved
            // 1000000 stays.
            Assert.Equal(beaten ? score : 1000000, ProfileAssistant.main.local_profile.GetScore(2));
            // OnClick is sent straight to the level 2 button to reopen its popup. The new-best
            // text with this score must show only in the beaten pass.
            string popup = run.Do("send Game/UI/LevelList/Map1(Clone)/Level2 OnClick", "wait 2", "tree Game/UI/LevelSelectedPopUp/NewBestScore");
            Assert.Equal(beaten, popup.Contains("BestScore [TextMeshProUGUI] \"" + score + "\""));
        }
    }

    [Fact]
    public void AWonLevelsBoardMarksTheOvertakenFriendAndItsShareButtonHidesOnceShared()
    {
        // The player's saved level 2 score is 1 and the friend's is 2, so any won play overtakes
        // the friend.
        GameRun run = WithServer("{\"Profile_UserID\": \"\", \"Profile_CurrentLevel\": \"{\\\"0\\\":2}\", \"Profile_OpenLevel\": \"{\\\"0\\\":3}\", " +
            "\"Profile_Score\": \"{\\\"2\\\":1}\", \"Profile_BuildingsInfo\": \"{\\\"1\\\":{\\\"Mill\\\":{\\\"State\\\":3}}}\"}",
            "{\"friends\": [{\"id\": \"fb_anna\", \"name\": \"Anna\", \"scores\": {\"2\": 2}}], \"requests\": [], \"sent\": []}");
        run.Do("wait 3", "touch 2 0", "wait 2", "click Game/UI/LevelSelectedPopUp/Play", "wait 1", "drag 2 2 3 2");
        string board = "";
        for (int step = 0; step < 30 && !board.Contains("RedBg"); step++) // the level is won once its falling lines settle
            board = run.Do("wait 0.5", "tree Game/UI/WinAward");
        // Expected order: the player in place 1 on the green background, then the overtaken friend
        // marked red.
        Assert.Matches("Place [^\\n]*\"1\"[\\s\\S]*GreenBg[\\s\\S]*Name [^\\n]*\"Anna\"[\\s\\S]*RedBg", board);
        Assert.Contains("Share [Button", board);

        // Sharing logs the share line and takes the Share button off the popup.
        string shared = run.Do("click Game/UI/WinAward/Share", "wait 1", "tree Game/UI/WinAward");
        Assert.Contains("[FB] Shared", shared);
        Assert.DoesNotContain("Share [Button", shared);
    }

    [Fact]
    public void TheShareButtonSharesTheScore()
    {
        GameRun run = new GameRun();
        string shared = run.Do("wait 2", "touch 0 0", "wait 1", "click Game/UI/LevelSelectedPopUp/Share", "wait 1");
        Assert.Contains("[FB] Shared \"A new score\": I have beaten my friends' score!", shared);
    }
}
