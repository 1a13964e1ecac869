/// <summary>
/// Counts down to the daily reward time stored in the local profile.
/// </summary>
public class DailyRewardTimeShower : TimeShowerBase
{
    protected override void Initialize()
    {
        base.Initialize();
        NextTime = ProfileAssistant.main.local_profile.daily_raward;
    }
}
