/*
 * Whether the player may act on the map. Each SetGlobalInteraction(false) needs its own
 * SetGlobalInteraction(true); force turns interaction back on at once. ControlCameraEnabled says
 * whether the player may move the map camera.
 */
public static class ZXInteraction
{
    /// <summary>
    /// How many blocks are in force; interaction is on at 0.
    /// </summary>
    public static int EnableCounter { get; private set; }

    public static bool ControlCameraEnabled = true;

    public static bool IsEnabled
    {
        get
        {
            return EnableCounter == 0;
        }
    }

    public static void SetGlobalInteraction(bool enable, bool force = false)
    {
        if (enable)
            EnableCounter = force ? 0 : System.Math.Max(0, EnableCounter - 1);
        else
            EnableCounter++;
    }
}
