/*
 * One tab of a page with tabs (the collections' album, the mailbox): its content and the toggle that
 * chooses it. The first time it opens it calls OnInit; each time the page opens every tab prepares
 * its content (OnPrepare), and the tab whose toggle is on
 * shows (OnShow); turning a toggle on shows its tab. A tab made not Active cannot be chosen: its
 * toggle stops answering.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TabPage : MonoBehaviour
{
    [Serializable]
    public class TabPageEvent : UnityEvent<TabPage>
    {
    }

    public NotificationCounterNames NotificationName;
    public Toggle Tab;
    public TabPageEvent OnInit = new TabPageEvent();
    public TabPageEvent OnPrepare = new TabPageEvent();
    public TabPageEvent OnShow = new TabPageEvent();

    public bool Active
    {
        get { return Tab.interactable; }
        set { Tab.interactable = value; }
    }

    void Awake()
    {
        Tab.onValueChanged.AddListener(on =>
        {
            if (on)
                OnShow.Invoke(this);
        });
    }

    bool initialized;

    void OnEnable()
    {
        if (!initialized)
        {
            initialized = true;
            OnInit.Invoke(this);
        }
        Active = true;
        OnPrepare.Invoke(this);
        if (Tab.isOn && Active)
            OnShow.Invoke(this);
    }
}
