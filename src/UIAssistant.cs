/*
 * Shows the UI's pages by name, one at a time, and remembers the pages shown so that
 * ShowPreviousPage can go back. A page is the panel (CPanel) of its name, or the panels that pages
 * lists for it; showing a page hides the other pages' panels, unless it shows over them (a popup). Also applies the settings that the UI itself keeps: relax mode,
 * level tutorials and the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIAssistant : MonoBehaviour
{
    public static UIAssistant main;

    /// <summary>
    /// Raised when the screen's size changes.
    /// </summary>
    public static event System.Action onScreenResize;

    public List<CPanel> panels = new List<CPanel>();
    public List<Page> pages = new List<Page>();
    public Texture2D cursor;

    [System.Serializable]
    public class Page
    {
        public string name;
        public List<string> panels = new List<string>();
    }

    List<string> pageHistory = new List<string>();
    List<string> shownPanels = new List<string>();
    string currentPage;
    Vector2 screenSize;

    void Awake()
    {
        main = this;
        panels = GetComponentsInChildren<CPanel>(true).ToList();
    }

    void Start()
    {
        SetCursor();
        screenSize = new Vector2(Screen.width, Screen.height);
    }

    void Update()
    {
        Vector2 size = new Vector2(Screen.width, Screen.height);
        if (size != screenSize)
        {
            screenSize = size;
            if (onScreenResize != null)
                onScreenResize();
        }
    }

    /// <summary>
    /// Shows the named page and remembers it; the panels of the page shown before are hidden
    /// unless the new one shows over them.
    /// </summary>
    public void ShowPage(string pageName, bool immediately = false, bool overCurrent = false)
    {
        if (GetCPanelByName(pageName) == null && pages.Find(x => x.name == pageName) == null)
        {
            Debug.LogError("No page " + pageName);
            return;
        }
        pageHistory.Add(pageName);
        ShowPanelsOf(pageName, overCurrent);
    }

    /// <summary>
    /// Hides the current page and shows the one shown before it.
    /// </summary>
    public void ShowPreviousPage()
    {
        if (pageHistory.Count < 2)
            return;
        pageHistory.RemoveAt(pageHistory.Count - 1);
        ShowPanelsOf(pageHistory[pageHistory.Count - 1], false);
    }

    void ShowPanelsOf(string pageName, bool overCurrent)
    {
        Page page = pages.Find(x => x.name == pageName);
        List<string> pagePanels = page != null ? page.panels : new List<string> { pageName };
        if (!overCurrent)
            foreach (string shown in shownPanels.Except(pagePanels).ToList())
            {
                SetPanelVisible(shown, false);
                shownPanels.Remove(shown);
            }
        foreach (string panel in pagePanels)
        {
            SetPanelVisible(panel, true);
            if (!shownPanels.Contains(panel))
                shownPanels.Add(panel);
        }
        currentPage = pageName;
    }

    public void ShowPageWithAnimControlDelay(string pageName, bool immediately = false, bool overCurrent = false)
    {
        StartCoroutine(AfterPageAnimations(() => ShowPage(pageName, immediately, overCurrent)));
    }

    public void ShowPrevPageWithAnimControlDelay()
    {
        StartCoroutine(AfterPageAnimations(ShowPreviousPage));
    }

    IEnumerator AfterPageAnimations(System.Action action)
    {
        while (CPanel.uiAnimation > 0)
            yield return null;
        action();
    }

    /// <summary>
    /// Shows or hides one panel without changing the current page.
    /// </summary>
    public void SetPanelVisible(string panelName, bool visible, bool immediately = true)
    {
        CPanel panel = GetCPanelByName(panelName);
        if (panel != null)
            panel.SetVisible(visible);
    }

    public void RemoveTopPageFromStack()
    {
        if (pageHistory.Count > 0)
            pageHistory.RemoveAt(pageHistory.Count - 1);
    }

    public string GetCurrentPage()
    {
        return currentPage;
    }

    /// <summary>
    /// The current page as the pages the game starts on name it; setting it shows that page in
    /// the current one's place, in the history too.
    /// </summary>
    public PagesEnum CurrentPageId
    {
        get
        {
            return (PagesEnum)System.Enum.Parse(typeof(PagesEnum), currentPage);
        }
        set
        {
            if (pageHistory.Count > 0)
                pageHistory[pageHistory.Count - 1] = value.ToString();
            ShowPanelsOf(value.ToString(), false);
        }
    }

    /// <summary>
    /// Lets the buttons of a page be pressed or not.
    /// </summary>
    public static void EnableButtons(MonoBehaviour page, bool enable)
    {
        foreach (UnityEngine.UI.Button button in page.GetComponentsInChildren<UnityEngine.UI.Button>(true))
            button.interactable = enable;
    }

    public CPanel GetCPanelByName(string panelName)
    {
        return panels.Find(x => x.name == panelName);
    }

    /// <summary>
    /// The back key is locked while pages animate.
    /// </summary>
    public static bool isEscapeLocked()
    {
        return CPanel.uiAnimation > 0;
    }

    public void SwitchRelaxMode(bool relax)
    {
        ProfileAssistant.main.local_profile.RelaxMode = relax;
        ProfileAssistant.main.SaveUserInventory();
    }

    public void RealSwitchLevelTutorialShowing(bool showing)
    {
        ProfileAssistant.main.local_profile.LevelTutorialShowing = showing;
        ProfileAssistant.main.SaveUserInventory();
    }

    /// <summary>
    /// Turning level tutorials off asks first (the CutSceneTurnOffConfirmation page); turning them
    /// on does not.
    /// </summary>
    public void SwitchLevelTutorialShowingWithQuestion(bool showing)
    {
        if (showing)
            RealSwitchLevelTutorialShowing(true);
        else
            ShowPage("CutSceneTurnOffConfirmation");
    }

    /// <summary>
    /// The system cursor, or the game's own when the profile does not ask for the system one.
    /// </summary>
    public void SetCursor()
    {
        Cursor.SetCursor(ProfileAssistant.main.local_profile.SystemCursor ? null : cursor, Vector2.zero, CursorMode.Auto);
    }
}
