/*
 * The log as the field's movers name it (using Debug = Berry.Utils.LogUtil); they log nothing
 * through it.
 */
namespace Berry.Utils
{
    public static class LogUtil
    {
    }
}
