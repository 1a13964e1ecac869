/*
 * Shows one local achievement. The visible cup icon, the localized title and description with the
 * current tier's aim, the reward amount, the claim button and the progress bar all follow the
 * achievement's NeedTakeCup and isRewardToken. SetAchievItem binds the achievement, adds a claim
 * listener and refreshes. The listener calls AchievAssistant.main.TakeReward and refreshes again.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchieveCommonTypeCell : MonoBehaviour {
    AchievBase achivItem;

    public Transform cupContainer;

    public TextMeshProUGUI titleLabel;
    public TextMeshProUGUI descriptionLabel;

    public GameObject rewardPriceBack;
    public GameObject rewardTitleLabel;
    public GameObject rewardCountLabel;
    public GameObject rewardIcon;
    public Button takeRewardBtn;
    public GameObject completeImage;
    public GameObject progressBar;

    public Transform stem;
    public TextMeshProUGUI stemText;
    

    public void SetAchievItem(AchievBase item) {
        achivItem = item;
        // The closure reads achivItem when clicked, so it claims for whatever item is bound at
        // that moment.
        takeRewardBtn.onClick.AddListener(() => {
            AchievAssistant.main.TakeReward(achivItem.requirement.globalType, 
                    achivItem.requirement.type, 
                        achivItem.requirement.typeParam, 
                        achivItem.requirement.map, 
                        rewardIcon.gameObject,  
                        0);
            UpdateIndicators();
        });
        achivItem.Check();
        UpdateIndicators();
        rewardTitleLabel.gameObject.SetActive(false);
    }

    public void UpdateIndicators() {
        gameObject.SetActive(true);
        int truesNumber = achivItem.isRewardToken.Count(c => c);
        foreach (Transform s in cupContainer) {
            // The child at index NeedTakeCup shows a claimable tier, and child 3 shows that all
            // rewards are done (-1). With nothing to claim, the child at the taken count shows;
            // for example, two rewards taken and none claimable shows child 2.
            s.gameObject.SetActive((s.GetSiblingIndex() == achivItem.NeedTakeCup && achivItem.NeedTakeCup != 0) || (achivItem.NeedTakeCup == -1 && s.GetSiblingIndex() == 3) || (achivItem.NeedTakeCup == 0 && s.GetSiblingIndex() == truesNumber));
        }
        
        if (titleLabel) {
            string titleLoc = LocalizationAssistant.main[achivItem.requirement.title];
            titleLabel.GetComponent<TextMeshProUGUI>().text = titleLoc;
        }
        if (descriptionLabel) {
            // The index is capped at the last position, so the aim lookup stays in range once
            // every reward is taken; for example, 3 of 3 taken uses aimArray[2].
            int param = Mathf.Min(truesNumber, achivItem.isRewardToken.Length - 1);
            string descriptionLoc = string.Format(LocalizationAssistant.main[achivItem.requirement.description], achivItem.requirement.aimArray[param]);
            descriptionLabel.GetComponent<TextMeshProUGUI>().text = descriptionLoc;
        }

        if (achivItem.NeedTakeCup > 0) {
            // NeedTakeCup counts from 1, so the reward list is indexed one lower.
            rewardCountLabel.GetComponent<TextMeshProUGUI>().text = AchievAssistant.main.localRewards[achivItem.NeedTakeCup - 1].ToString();
            rewardCountLabel.gameObject.SetActive(true);
            rewardIcon.gameObject.SetActive(true);
            rewardPriceBack.gameObject.SetActive(true);
            takeRewardBtn.interactable = true;
            takeRewardBtn.gameObject.SetActive(true);
            completeImage.gameObject.SetActive(false);
            // Moving the cell to index 0 puts claimable achievements at the top of the list.
            transform.SetSiblingIndex(0);
        }
        else if (achivItem.NeedTakeCup == -1) {
            completeImage.gameObject.SetActive(true);
            rewardCountLabel.gameObject.SetActive(true);
            rewardIcon.gameObject.SetActive(true);
            rewardPriceBack.gameObject.SetActive(false);
            takeRewardBtn.interactable = false;
            takeRewardBtn.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
        }
        else {
            // Shows the reward of the next tier, indexed by how many rewards are already taken.
            rewardCountLabel.GetComponent<TextMeshProUGUI>().text = AchievAssistant.main.localRewards[truesNumber].ToString();
            rewardCountLabel.gameObject.SetActive(true);
            rewardIcon.gameObject.SetActive(true);
            takeRewardBtn.interactable = false;
            takeRewardBtn.gameObject.SetActive(true);
            completeImage.gameObject.SetActive(false);
        }
        
        float realPercent = achivItem.GetCupCompletionPercent();
        string progressText = achivItem.GetCupCompletionText();
        
        float newStemW = realPercent * 0.01f;
        Vector2 sizeD = stem.GetComponent<RectTransform>().sizeDelta;
        
        // The fill is the percent scaled to 0–1, kept at least 0.001.
        stem.GetComponent<Image>().fillAmount = Math.Max(newStemW, 0.001f);
        stemText.text = progressText;
        stemText.gameObject.SetActive(achivItem.isStemTextIsActive());
    }
}
