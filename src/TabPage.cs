/*
 * One page of a page with tabs. The first time it shows it calls its init listeners, then, each
 * time it shows, its show listeners, each given the page.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class TabPage : MonoBehaviour
{
    [Serializable]
    public class TabPageEvent : UnityEvent<TabPage> { }

    public TabPageEvent OnInit = new TabPageEvent();
    public TabPageEvent OnShow = new TabPageEvent();

    bool initialized;

    void OnEnable()
    {
        if (!initialized)
        {
            initialized = true;
            OnInit.Invoke(this);
        }
        OnShow.Invoke(this);
    }
}
