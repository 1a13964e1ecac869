/*
 * A start-level booster that drops its power-ups (the lightning: line bombs) onto the field; its
 * use also counts in the lightning achievement.
 */
public class SUBoosterLightning : SUBoosterBase
{
    protected override void BoosterActivation()
    {
        base.BoosterActivation();
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.UseLightning, string.Empty, string.Empty, 1);
    }
}
