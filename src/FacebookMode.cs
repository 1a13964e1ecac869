/*
 * Whether the player is signed in to Facebook.
 */
public enum FacebookMode
{
    Offline,
    Online,
}
