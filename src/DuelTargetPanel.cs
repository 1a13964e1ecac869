/*
 * Every 0.3 seconds while enabled, and only on levels with a duel target, counts the slots holding
 * "Jam A" and "Jam B", fills the bar with A's share and sets both faces' moods from it. Once the
 * session reports the target reached, it sets the final faces and stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using System.Linq;

public class DuelTargetPanel : MonoBehaviour
{
    public static bool playerTurn = true;
    /// <summary>
    /// These are static, so the latest counts are shared by every instance and can be read without
    /// a reference.
    /// </summary>
    public static int jamAcount;
    public static int jamBcount;

    public Image playerHead;
    public Image aiHead;
    public Sprite playerAngry;
    public Sprite playerNeutral;
    public Sprite playerHappy;
    public Sprite aiAngry;
    public Sprite aiNeutral;
    public Sprite aiHappy;
    public Sprite aiSad;
    public Image progressBar;

    void OnEnable() {
        StartCoroutine(UpdateRoutine());
    }

    void OnDisable() {
        StopAllCoroutines();
    }

    IEnumerator UpdateRoutine() {
        if (!LevelProfile.main.targets.Contains(FieldTarget.Duel))
            yield break;

        while (true) {

            jamAcount = Slot.all.Count(x => Jam.GetType(x.Value) == "Jam A");
            jamBcount = Slot.all.Count(x => Jam.GetType(x.Value) == "Jam B");

            float progress;
            if (jamAcount == 0 && jamBcount == 0) {
                // With no jam of either kind, the bar sits in the middle instead of dividing by
                // zero.
                progress = 0.5f;
            }
            else {
                // This is A's share. For example, 2 A and 8 B give 0.2, which is below 0.3, so the
                // player looks angry and the AI happy.
                progress = 1f * jamAcount / (jamAcount + jamBcount);
            }
            progressBar.fillAmount = progress;

            Debug.Log($"progress={progress}  jamAcount={jamAcount}  jamBcount={jamBcount}");

            if (progress < 0.3f) {
                playerHead.sprite = playerAngry;
                aiHead.sprite = aiHappy;
            }
            else if (progress > 0.7f) {
                playerHead.sprite = playerHappy;
                aiHead.sprite = aiAngry;
            }
            else {
                playerHead.sprite = playerNeutral;
                aiHead.sprite = aiNeutral;
            }
            if (SessionAssistant.main.reachedTheTarget) {
                playerHead.sprite = playerHappy;
                aiHead.sprite = aiSad;
                playerHead.transform.localScale = Vector3.one;
                // The negative x scale mirrors the AI head horizontally in the final pose.
                aiHead.transform.localScale = new Vector3(-1, 1, 1);
                yield break;
            }

            yield return new WaitForSeconds(0.3f);
        }

    }
}
