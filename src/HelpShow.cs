/*
 * Shows help pages one at a time and records in the local profile which pages should stop
 * appearing. HelpShow queues every HelpItem that is not yet deactivated, wires each page's Close
 * button to CloseFirstItem, and opens the first queued page once UI animations finish. Closing
 * that page marks it according to its ShowLaw, saves the profile, removes it from the queue and
 * opens the next one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class HelpItem
{
    public GameObject helpObj;
    public ShowLaw showLaw;

    public string stringName
    {
        get
        {
            return helpObj.name;
        }
    }

    public bool IsDeactivated()
    {
        // Entries are keyed by the help object's name. Any value above zero means the page is no
        // longer shown.
        return ProfileAssistant.main.local_profile.helpRunDict[stringName] > 0;
    }

    /// <summary>
    /// With "once", the first close deactivates the page. With "untilDeactivated", only a checked
    /// Toggle on the page does. Other laws leave the entry as it is, but the profile is saved in
    /// every case.
    /// </summary>
    public void PageClosedByCloseButton()
    {
        if (showLaw == ShowLaw.once)
        {
            ProfileAssistant.main.local_profile.helpRunDict[stringName] = 1;
        }
        else if (showLaw == ShowLaw.untilDeactivated)
        {
            Toggle CheckMark = helpObj.transform.GetComponentInChildren<Toggle>();
            if (CheckMark && CheckMark.isOn)
            {
                ProfileAssistant.main.local_profile.helpRunDict[stringName] = 1;
            }
        }
        ProfileAssistant.main.SaveUserInventory();
    }
}


public class HelpShow : MonoBehaviour
{
    [SerializeField]
    public HelpItem[] helpArr;



    List<HelpItem> activeHelpQueue = new List<HelpItem>();
        
    void OnEnable()
    {
        // Cleared so that enabling the component again does not queue the same pages twice.
        activeHelpQueue.Clear();

        if (autoRun)
        {
            StartHelpSequenceShow();
        }
    }

    public bool autoRun = true;

    public void StartHelpSequenceShow()
    {
        // Fill the queue of objects
        foreach (HelpItem hItem in helpArr)
        {
            if (!hItem.IsDeactivated())
            {
                activeHelpQueue.Add(hItem);
            }
        }

        foreach (HelpItem hItem in activeHelpQueue)
        {
            Debug.Log(string.Format("0! before listener enum {0} ", hItem.stringName));
            Button closebutton = hItem.helpObj.transform.FindDeepChild("Close", true).GetComponent<Button>();
            // Removing before adding keeps exactly one CloseFirstItem listener per button, even
            // across repeated runs.
            closebutton.onClick.RemoveListener(CloseFirstItem);
            closebutton.onClick.AddListener(CloseFirstItem);
        }

        if (activeHelpQueue.Count > 0 && !activeHelpQueue[0].IsDeactivated())
        {
            StartCoroutine(ShowHelpItem(activeHelpQueue[0].stringName));
        }
    }


    /// <summary>
    /// Every queued page's Close button calls this, but it always acts on the first page in the
    /// queue, the only one shown.
    /// </summary>
    private void CloseFirstItem()
    {
        if (activeHelpQueue.Count == 0)
            return;

        Button closebutton = activeHelpQueue[0].helpObj.transform.FindDeepChild("Close", true).GetComponent<Button>();
        closebutton.onClick.RemoveListener(CloseFirstItem);

        activeHelpQueue[0].PageClosedByCloseButton();

        activeHelpQueue.RemoveAt(0);
        if (activeHelpQueue.Count != 0 && !activeHelpQueue[0].IsDeactivated())
        {
            StartCoroutine(ShowHelpItem(activeHelpQueue[0].stringName));
        }
    }

    IEnumerator ShowHelpItem(string name)
    {
        
        // Polls once per frame until no panel animation is running, so pages don't open in the
        // middle of a transition.
        while (CPanel.uiAnimation > 0)
        {
            yield return 0;
        }
        
        UIAssistant.main.ShowPage(name);
    }
}
