using System.Collections.Generic;
using Xunit;

public class MapTests
{
    [Fact]
    public void MapEventsRunOneAtATimeWithInputBlockedUntilIdle()
    {
        GameRun run = new GameRun();
        List<string> ran = new List<string>();
        ProfileAssistant.main.CopyProfileToTemp();
        ProfileAssistant.main.TempProfileUsed = true;

        MapEventAssistant.main.AddEvent(MapEventNames.ShowCurrentLevel, () => ran.Add("show"), priority: 1);
        MapEventAssistant.main.AddEvent(MapEventNames.OpenLevels, () => ran.Add("open"), autoLaunch: false);
        Assert.Equal(new[] { "show" }, ran);
        Assert.False(ZXInteraction.IsEnabled);

        MapEventAssistant.main.RemoveEvent(MapEventNames.ShowCurrentLevel);
        Assert.Equal(new[] { "show", "open" }, ran);
        Assert.False(ZXInteraction.IsEnabled);

        MapEventAssistant.main.AddDelay(1f, priority: 5);
        MapEventAssistant.main.RemoveEvent(MapEventNames.OpenLevels);
        Assert.Equal(MapEventNames.Delay, MapEventAssistant.main.CurrentEvent);
        run.Do("wait 1.1");

        Assert.Equal(MapEventNames.None, MapEventAssistant.main.CurrentEvent);
        Assert.True(ZXInteraction.IsEnabled);
        Assert.False(ProfileAssistant.main.TempProfileUsed);
    }

    [Fact]
    public void BadgesShowTheSavedCountersAndClearOnPress()
    {
        GameRun first = new GameRun();
        string shown = first.Do("send Game/UI/LevelListUI/Achievements ActivateCounter", "send Game/UI/LevelListUI/Collections ActivateCounter",
            "send Game/UI/LevelListUI/Achievements UpdateCounter", "send Game/UI/LevelListUI/Collections UpdateCounter", "tree Game/UI/LevelListUI");
        Assert.Equal(2, shown.Split("Badge [TextMeshProUGUI] \"1\"").Length - 1);
        first.Quit();

        GameRun second = new GameRun(first.PrefsFile);
        Assert.Equal(2, second.Do("tree Game/UI/LevelListUI").Split("Badge [TextMeshProUGUI] \"1\"").Length - 1);
        string cleared = second.Do("click Game/UI/LevelListUI/Achievements", "click Game/UI/LevelListUI/Collections", "tree Game/UI/LevelListUI", "prefs NotificationCounters");
        Assert.DoesNotContain("Badge", cleared);
        Assert.Contains("NotificationCounters = {\"AchievementsCommon\":-1,\"AchievementsMap\":-1}", cleared);
    }
}
