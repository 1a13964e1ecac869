using System;
using UnityEngine;
using Xunit;

public class MailTests
{
    const string Bonus = "Game/UI/win_DailyBonus";

    [Fact]
    public void ADayLaterTheDailyBonusOpensGivesTheChestAndMovesTheStreakOn()
    {
        GameRun first = new GameRun();
        Assert.Contains("\"PassedDays\":0", first.Do("wait 3", "prefs Profile_RecievedDailyBonus"));
        first.Quit();
        GameRun sameDay = new GameRun(first.PrefsFile);
        Assert.Contains("not active: " + Bonus, sameDay.Do("wait 3", "tree " + Bonus));
        sameDay.Do("clock 24");
        sameDay.Quit();

        GameRun dayLater = new GameRun(first.PrefsFile);
        try
        {
            string shown = dayLater.Do("wait 3", "tree " + Bonus);
            Assert.Contains("RedCheast [Image] <Chest1>", shown);
            Assert.Contains("Count [TextMeshProUGUI] \"100\"", shown);

            string opened = dayLater.Do("click " + Bonus + "/OK", "wait 1", "prefs Profile_RecievedDailyBonus");
            Assert.Contains("\"PassedDays\":1", opened);
            string closed = dayLater.Do("click " + Bonus + "/OK", "wait 1", "tree " + Bonus, "tree Game/UI/LevelListUI/Coins");
            Assert.Contains("not active: " + Bonus, closed);
            Assert.Contains("\"100\"", closed);
        }
        finally
        {
            EngineHost.ClockOffset = TimeSpan.Zero;
        }
    }
}
