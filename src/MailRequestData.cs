/*
 * One mail request as the server keeps it: a gift a friend sent the player, or a friend's wish for
 * one. The friend is named by Facebook id and name.
 */
public class MailRequestData
{
    public string RequestId;
    public MailRequestTypes RequestType;
    public string GiftId;
    public string UserFBID;
    public string UserFBName;
}
