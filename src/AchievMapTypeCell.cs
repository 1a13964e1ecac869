/*
 * Shows one map achievement as a cell. It picks the closed, opened or completed look from the
 * achievement's NeedTakeCup, wires the button to claim the reward, and fills the progress text and
 * bar. SetAchievItem binds the achievement and runs Check. The refresh runs as a coroutine so it
 * happens after the binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievMapTypeCell : MonoBehaviour {
    public TextMeshProUGUI stemText;
    public Transform stem;

    public GameObject Close;
    public GameObject Opened;
    public GameObject RewardIcon;
    public GameObject Completed;

    public int RewardValue;

    Button mButton;
    AchievBase achivItem;

    public void SetAchievItem(AchievBase item) {
        achivItem = item;
        achivItem.Check();
    }
    
    public void OnEnable() {
        // The coroutine waits until end of frame, so mButton, fetched on the next line, and the
        // item set by SetAchievItem later in the same frame are in place before it reads them.
        UpdateIndicators();
        mButton = GetComponent<Button>();
    }

    public IEnumerator UpdateIndicatorsRoutine()
    {
        yield return new WaitForEndOfFrame();
        if (achivItem.NeedTakeCup > 0) {
            Close.gameObject.SetActive(false);
            Opened.gameObject.SetActive(true);
            Completed.gameObject.SetActive(false);
            
            // Listeners are cleared first so repeated refreshes don't stack several claim calls on
            // one click.
            mButton.onClick.RemoveAllListeners();
            mButton.onClick.AddListener(() => {
                AchievAssistant.main.TakeReward(achivItem.requirement.globalType, 
                    achivItem.requirement.type, 
                        achivItem.requirement.typeParam, 
                        achivItem.requirement.map, 
                        RewardIcon.gameObject,
                        RewardValue);
                // Refreshes after claiming so the cell shows the new tier state.
                UpdateIndicators();
            });
        }
        else if (achivItem.NeedTakeCup == 0) {
            Close.gameObject.SetActive(true);
            Completed.gameObject.SetActive(false);
            Opened.gameObject.SetActive(false);
        }
        else if (achivItem.NeedTakeCup == -1) {
            Close.gameObject.SetActive(false);
            Opened.gameObject.SetActive(false);
            Completed.gameObject.SetActive(true);
            mButton.onClick.RemoveAllListeners();
        }

        stemText.text = LocalizationAssistant.main[achivItem.requirement.description] + "  " + achivItem.GetCupCompletionText();

        float realPercent = achivItem.GetCupCompletionPercent();
        string progressText = achivItem.GetCupCompletionText();
        
        // The percent is scaled to the 0–1 fill range and kept at least 0.001, so the bar is never
        // fully empty.
        float newStemW = realPercent * 0.01f;
        Vector2 sizeD = stem.GetComponent<RectTransform>().sizeDelta;
        stem.GetComponent<Image>().fillAmount = Math.Max(newStemW, 0.001f);
    }

    public void UpdateIndicators() {
        StartCoroutine(UpdateIndicatorsRoutine());
    }
}
