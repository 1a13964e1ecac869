/*
 * A world's card in the world picker (the card's place among its siblings gives the world): its
 * child named after the world's state (Locked, Unlocked, UnlockedTemporally, Done) is the one shown,
 * and its button can be pressed unless the world is locked.
 */
using System;
using UnityEngine;

public class SelectMapCard : MonoBehaviour
{
    int MapIndex
    {
        get
        {
            return transform.GetSiblingIndex() + 1;
        }
    }

    public void Init()
    {
        Show(ProfileAssistant.main.local_profile.worlds[MapIndex].State);
    }

    public void Done(Action finished)
    {
        Show(MapCardState.Done);
        finished();
    }

    public void Unlock()
    {
        Show(MapCardState.Unlocked);
    }

    /// <summary>
    /// A locked world's card cannot be pressed.
    /// </summary>
    void Show(MapCardState state)
    {
        UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
        if (button)
            button.interactable = state != MapCardState.Locked;
        foreach (MapCardState each in Enum.GetValues(typeof(MapCardState)))
        {
            Transform child = transform.Find(each.ToString());
            if (child)
                child.gameObject.SetActive(each == state);
        }
    }
}
