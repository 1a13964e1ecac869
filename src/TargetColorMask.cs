/*
 * Shows how much of one colour goal is left, taken from the session's per-colour count list. It
 * switches to a completed image when the count reaches zero. OnEnable resets completion and
 * refreshes. TargetLayout and ChangeOrUpdateCounter also call UpdateCounter.
 */
using UnityEngine;
using TMPro;


public class TargetColorMask : TargetMaskBase
{
    public ContentColorItem ColorItem;

    public TextMeshProUGUI counter;
    public GameObject ImageCompleted;
    public Animation IconFinalAnim;
    

   
    CounterIncrementer mIncrementer;

    void Awake()
    {
        mIncrementer = GetComponent<CounterIncrementer>();
    }

    void OnEnable()
    {
        mCompleted = false;
        UpdateCounter();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// val is ignored; the count is always reread from the session.
    /// </summary>
    public override void ChangeOrUpdateCounter(int val)
    {
        UpdateCounter();
    }

    public void UpdateCounter(bool withAnimation = true)
    {
        // colorId starts at 1, so colorId 1 reads index 0.
        int count = SessionAssistant.main.countOfEachTargetCount[ColorItem.colorId - 1];

        if (withAnimation && mIncrementer)
        {
            mIncrementer.SetValue(count);

            if (!ImageCompleted.activeInHierarchy && count <= 0)
            {
                mCompleted = true;
                DebugHelper.Log(DebugName.LevelTargets,"Target Color Complete Sound");
                AudioAssistant.Shot("TargetComplete");

                if (IconFinalAnim)
                    IconFinalAnim.Play();
            }
        }
        else
        {
            // Without animation, or without an incrementer, the number is written straight to the
            // text.
            counter.text = count.ToString();
        }

        ImageCompleted.SetActive(count <= 0);
        counter.gameObject.SetActive(count > 0);
        
        // A count at or below -1000000 hides the whole item; TargetLayout uses that value for
        // colours that are no goal.
        gameObject.SetActive(count > -1000000);
    }
}
