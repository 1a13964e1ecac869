/*
 * Runs the tabbed achievement window. Awake collects each child page that has an Animator,
 * together with its grid, and maps tabs 0 and 1 to their notification counters. OnEnable builds
 * content for every grid, opens the page stored in AchievPageCommonParams, and marks the jumping
 * cup as shown and saved. OnDisable destroys all grid children. The tab toggles call the button
 * handlers, which play the slide animations, clear the tab's counter and switch the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievPageController : MonoBehaviour
{
    public GameObject AchievCommonParamsObject;
    public GameObject buttonsParent;

    [HideInInspector]
    public int mCurrTab;

    /// <summary>
    /// These are parallel lists: index i of each belongs to the same page, in child order, and tab
    /// ids index into them.
    /// </summary>
    private List<Animator> mPageAnimators = new List<Animator>();
    private List<GameObject> mGrids = new List<GameObject>();
    
    private Dictionary<int, NotificationCounterNames> tabPageAssosiation = new Dictionary<int, NotificationCounterNames>();
    
    private void Awake()
    {
        Init();
        if (GameVariant.main.OneMapGame) {
            InitOneMapGameAchiev();
        }
    }


    private void Init()
    {
        foreach (Transform page in transform)
        {
            Animator pageAnim = page.GetComponent<Animator>();
            if (pageAnim)
            {
                mPageAnimators.Add(pageAnim);
                // Each animated page needs a GridLayoutGroup below it, active or not; without one
                // this line throws.
                mGrids.Add(pageAnim.gameObject.GetComponentInChildren<GridLayoutGroup>(true).gameObject);
            }
        }
        
        tabPageAssosiation.Add(0, NotificationCounterNames.AchievementsCommon);
        tabPageAssosiation.Add(1, NotificationCounterNames.AchievementsMap);
    }

    private void InitOneMapGameAchiev() {
        buttonsParent.SetActive(false);
    }

    private void OnEnable()
    {
        Debug.Log("AchievementPageController>> OnEnable");
        int currPage = AchievCommonParamsObject.GetComponent<AchievPageCommonParams>().currentPage;
        // Content is requested for each grid index, but CreateContent builds only tabs 0 and 1.
        for (int i = 0; i < mGrids.Count; ++i) {
            CreateContent(i);
        }
        ChangePage(currPage);
        AchievAssistant.main.jumpingCupShowed = true;
        AchievAssistant.main.jumpingCupNeedToShow = false;
        AchievAssistant.main.SaveToDevice();
    }

    private void OnDisable()
    {
        foreach (GameObject grid in mGrids) {
            foreach (Transform child in grid.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
    
    public void ButtonClicked(int buttonId)
    {


        // The incoming page gets 2 or -2, depending on whether it lies right or left of the
        // current tab, and the outgoing page gets -1 or 1. For example, going from tab 0 to 1 sets
        // page 1 to 2 and page 0 to -1. Choosing the current tab again changes nothing.
        for ( int i = 0; i < mPageAnimators.Count; i++)
        {
            if (i == buttonId)
            {
                if (buttonId > mCurrTab) //animation "go left"
                {
                    mPageAnimators[buttonId].SetInteger("Direction", 2);
                }
                else if (buttonId < mCurrTab) //animation "go right"
                {
                    mPageAnimators[buttonId].SetInteger("Direction", -2);
                }
            }
            else if (i == mCurrTab)
            {
                if (i < buttonId)
                {
                    mPageAnimators[i].SetInteger("Direction", -1);
                }
                if (i > buttonId)
                {
                    mPageAnimators[i].SetInteger("Direction", 1);
                }
            }
        }

        if (mCurrTab != buttonId) {
            AudioAssistant.Shot("TabChanged");
        }
        mCurrTab = buttonId;
        // Storing the tab here makes the next OnEnable reopen it.
        AchievCommonParamsObject.GetComponent<AchievPageCommonParams>().currentPage = mCurrTab;
    }

    private void ChangePage(int id) {
        // Toggles are set only when id differs from mCurrTab. The toggle at index id is turned on
        // and the others off.
        if (id != mCurrTab) {
            var buttons = buttonsParent.GetComponentsInChildren<Toggle>();
            for (int i = 0; i < buttons.Length; ++i) {
                buttons[i].isOn = (i == id);
            }
        }

        // tabPageAssosiation holds only keys 0 and 1, so any other id throws here.
        ClearNotificationCounter(tabPageAssosiation[id]);
        
        AchievBaseTypeLogic typeLogic = mPageAnimators[id].GetComponent<AchievBaseTypeLogic>();
        typeLogic.HandleMask(true);
    }

    /// <summary>
    /// Looks up the logic component anywhere under this object, so the first one found is used for
    /// each tab type.
    /// </summary>
    void CreateContent(int tab)
    {
        ScrollRect scroll = this.gameObject.GetComponentInChildren<ScrollRect>();
        switch (tab) {
            case 0: //common
                AchievCommonTypeLogic commonLogic = this.GetComponentInChildren<AchievCommonTypeLogic>();
                commonLogic.CreateItems();
                break;
            case 1: //map
                AchievMapTypeLogic mapLogic = this.GetComponentInChildren<AchievMapTypeLogic>();
                mapLogic.CreateItems();
                break;
            default:
                break;
        }
        
        
    }

    public void AchievCommonButtonPressed(bool active) {
        if (active) {
            ButtonClicked(0);
            ClearNotificationCounter(NotificationCounterNames.AchievementsCommon);
            ChangePage(0);
        }
    }

    public void AchievMapButtonPressed(bool active) {
        if (active) {
            ButtonClicked(1);
            ClearNotificationCounter(NotificationCounterNames.AchievementsMap);
            ChangePage(1);    
        }
        
    }

    /// <summary>
    /// Only a counter value of 1 is reset, to -1. The profile is then written and the tab counters
    /// redrawn; other values are left as they are.
    /// </summary>
    private void ClearNotificationCounter(NotificationCounterNames notifName) {
        int val = ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName];    
        if (val == 1) {
            ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName] = -1;
            UserProfileUtils.WriteElementStates(true);
            UpdateNotificationCounters();
        }
    }

    private void UpdateNotificationCounters() {
        WorldNotificationCounter[] counters = buttonsParent.GetComponentsInChildren<WorldNotificationCounter>();
        foreach (var counter in counters) {
            counter.UpdateCounter();
        }
    }
}
