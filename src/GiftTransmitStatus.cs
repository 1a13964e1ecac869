/*
 * Where a gift to a friend stands: not sent, on its way to the server, sent.
 */
public enum GiftTransmitStatus
{
    No,
    Processing,
    Transmitted,
}
