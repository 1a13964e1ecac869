/*
 * The period the daily bonus counts in: a day, or an hour or a minute for trying it out.
 */
public enum DailyScaleTypes
{
    Day,
    Hour,
    Minute
}
