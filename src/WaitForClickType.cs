/*
 * What a map tutorial step waits for before it goes on.
 */
public enum WaitForClickType
{
    WaitForElementClick,
    WaitAnyClick,
    WaitCartoonsFinish,
}
