/*
 * Hands out dialog clouds: a new cloud of the asked size and tail side, filled with its pages.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogCloudAssistant : MonoBehaviour
{
    public static DialogCloudAssistant main;

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// A copy of the cloud prefab named after the direction ("DialogCloud" + direction), holding the
    /// pages.
    /// </summary>
    public DialogCloud GetDialog(DialogCloudDirection direction, List<DialogCloudInfo> pages)
    {
        DialogCloud cloud = ContentAssistant.main.GetItem<DialogCloud>("DialogCloud" + direction);
        cloud.transform.SetParent(transform, false);
        cloud.SetInfo(pages);
        return cloud;
    }
}
