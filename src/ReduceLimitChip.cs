/*
 * On Awake the chip builds its moves or time visuals and keeps the UI copy hidden. If it is
 * destroyed after the target is reached, it scores and plays its destroy clip. Otherwise it leaves
 * the grid, shows the UI copy at its screen position and flies it to a panel icon, where QToAdd is
 * added to moves or seconds. A session counter stays raised for the whole flight.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Chip))]
public class ReduceLimitChip : AChipBase, IAnimateChip
{
    public GameObject movesPrefab;
    public GameObject timesPrefab;
    public GameObject movesUIPrefab;
    public GameObject timesUIPrefab;
    public int QToAdd;

    public Transform BodyTransform;
    GameObject mVisualBasePart;
    GameObject mVisualUIPart;
    public string[] GetClipNames() { return new string[] { "Destroying" }; }

    public string AudioCrushName;

    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        // Only this chip is reported as endangered, and no neighbours are added to the stack.
        stack.Add(chip);
        return stack;
    }

    void Awake()
    {
        _chip = GetComponent<Chip>();
        // The same limit test in LaunchChipToPanelRoutine decides whether the bonus goes to moves
        // or to time.
        if (LevelProfile.main.realLimitation == Limitation.Moves)
        {
            mVisualBasePart = Instantiate(movesPrefab, BodyTransform);
            mVisualUIPart = Instantiate(movesUIPrefab, BodyTransform);
        }
        else
        {
            mVisualBasePart = Instantiate(timesPrefab, BodyTransform);
            mVisualUIPart = Instantiate(timesUIPrefab, BodyTransform);
        }
        mVisualBasePart.transform.localPosition = Vector3.zero;
        // The UI copy stays hidden until LaunchChipToPanel reparents it to the UI and activates
        // it.
        mVisualUIPart.SetActive(false);
    }

    public override IEnumerator<float> Destroying()
    {
        chip.busy = true;
        AudioAssistant.Shot(AudioCrushName);
        if (SessionAssistant.main.reachedTheTarget)
        {
            SetScoreForShow(DestroyByWho.BombExplotion, 1);
            ShowScore();
            Timing.RunCoroutine(ParentRemoveCoroutine());
            chip.Play("Destroying");
            while (chip.IsPlaying("Destroying")) yield return 0f;
            while (chip.slot != null) yield return 0f;
        }
        else
        {
            // The flight runs as its own coroutine, so this chip's object can be destroyed right
            // away below.
            LaunchChipToPanel();
        }
        Destroy(gameObject);
    }

    void LaunchChipToPanel()
    {
        SessionAssistant.main.CanStopGameCounter++;
        chip.busy = false;
        chip.activePhysics = false;
        chip.RemoveFromSlot();

        GameObject[] panels = GameObject.FindGameObjectsWithTag("FlyerTarget");
        Transform icon = null;
        Transform target = null;
        // Stops at the first panel that has a descendant named Icon, in whatever order the tag
        // search returns.
        for (int i = 0; target == null && i < panels.Length; i++)
        {
            var panel = panels[i];
            if (panel)
            {
                icon = panel.transform.FindDeepChild("Icon", false);
                if (icon) { target = icon; }
            }
        }
        // 1. need to scale visual part to panel size
        var scale = mVisualUIPart.transform.localScale;
        // SetParent keeps world scale by default, so the saved local scale is restored after it.
        mVisualUIPart.transform.SetParent(SessionAssistant.main.BaseUI.transform);
        mVisualUIPart.transform.localScale = scale;
        mVisualUIPart.SetActive(true);
        // 2. place visual part at chip position
        Vector3 wordlToScreenPos = SessionAssistant.main.FieldCamera.WorldToScreenPoint(this.transform.position);
        mVisualUIPart.transform.position = wordlToScreenPos;
        // The coroutine is tied to the UI part rather than to this chip, because the chip's object
        // is destroyed as soon as this returns.
        Timing.RunCoroutine(LaunchChipToPanelRoutine(target, mVisualUIPart, QToAdd).CancelWith(mVisualUIPart));
    }

    IEnumerator<float> LaunchChipToPanelRoutine(Transform target, GameObject uiPart, int qToAddMovesTime)
    {
        AudioAssistant.Shot("ChipFlyToTarget");
        Vector3 targetPos = target.position;
        var uiPartRect = uiPart.GetComponent<RectTransform>();
        var myPosition = uiPart.transform.position;
        var sizeFitter = mVisualBasePart.GetComponent<ImageToSpriteSizeFitter>();
        if (sizeFitter) { sizeFitter.FitSize(uiPartRect); }
        // Resets the position after size fitting so the flight starts where the chip was.
        uiPart.transform.position = myPosition;
        // 3. scale and move go to the target
        yield return Timing.WaitUntilDone(ObjectMoverArc.MoveToGORoutine(uiPart, () => target, null, false, new Vector3(1f, 1f, 1f), -1f, -1f, null)
            .CancelWith(uiPart));
        uiPart.transform.position = targetPos;
        Destroy(uiPart);
        var anim = target.GetComponent<Animation>();
        if (anim) { anim.Play(); }
        if (LevelProfile.main.realLimitation == Limitation.Moves)
            SessionAssistant.main.movesCount += qToAddMovesTime;
        else
            SessionAssistant.main.timeLeft += qToAddMovesTime;
        // Balances the increment in LaunchChipToPanel once the bonus has been added.
        SessionAssistant.main.CanStopGameCounter--;
    }
}
