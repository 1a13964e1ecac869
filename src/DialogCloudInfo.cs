/*
 * What a dialog cloud says: its message, and a picture to show with it (a prefab), if any.
 */
using UnityEngine;

public class DialogCloudInfo
{
    public string Message;
    public GameObject ImageSprite;
}
