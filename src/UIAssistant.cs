/*
 * Shows the UI's pages by name, one at a time, and goes back to the page shown before.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIAssistant : MonoBehaviour
{
    public static UIAssistant main;

    public List<CPanel> panels = new List<CPanel>();

    List<string> pageHistory = new List<string>();

    void Awake()
    {
        main = this;
        panels = GetComponentsInChildren<CPanel>(true).ToList();
    }

    public void ShowPage(string pageName)
    {
        CPanel page = panels.Find(x => x.name == pageName);
        if (page == null)
        {
            Debug.LogError("No page " + pageName);
            return;
        }
        if (pageHistory.Count > 0)
            SetPageVisible(pageHistory[pageHistory.Count - 1], false);
        pageHistory.Add(pageName);
        page.gameObject.SetActive(true);
    }

    public void ShowPreviousPage()
    {
        if (pageHistory.Count < 2)
            return;
        SetPageVisible(pageHistory[pageHistory.Count - 1], false);
        pageHistory.RemoveAt(pageHistory.Count - 1);
        SetPageVisible(pageHistory[pageHistory.Count - 1], true);
    }

    void SetPageVisible(string pageName, bool visible)
    {
        CPanel page = panels.Find(x => x.name == pageName);
        if (page != null)
            page.gameObject.SetActive(visible);
    }
}
