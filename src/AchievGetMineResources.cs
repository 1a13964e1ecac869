/*
 * Keeps a running harvest count, capped at the sum of all tier aims, and reports the next
 * claimable reward tier from it. SetNewData adds to the count and calls Check. If no tier
 * qualifies, NeedTakeCup keeps its previous value.
 */
using System;
using UnityEngine;

public class AchievGetMineResources : AchievBase {
    int harvestQ;

    public override int Check() {
        int takenCups = 0;
        for (int i = 0; i < isRewardToken.Length; i++) {
            if (isRewardToken[i]) {
                takenCups++;
            }
            else {
                break;
            }
        }

        if (takenCups == isRewardToken.Length) {
            NeedTakeCup = -1;
        } else {
            // Tier i needs the sum of aims 0 to i; for example, aims {2,4,6} give thresholds 2, 6
            // and 12.
            for (int i = 0; i < requirement.aimArray.Length; i++) {
                int cupAim = requirement.aimArray[i];
                for (int j = (i - 1); j >= 0; j--) {
                    cupAim += requirement.aimArray[j];
                }
                if (harvestQ >= cupAim && !isRewardToken[i]) {
                    NeedTakeCup = i + 1;
                    break;
                }
            }
        }
        return NeedTakeCup;
    }
    
    public override int initFromJsonObj(object param) {
        int harvestOrig = Convert.ToInt32(param);
        return SetNewData(harvestOrig);
    }

    public override int SetNewData(object param) {
        if (param != null) {
            int finalAim = 0;
            for (int i = requirement.aimArray.Length - 1; i >= 0; i--) {
                finalAim += requirement.aimArray[i];
            }
            // Capping at the final aim keeps the count, and so GetUsageQ, from going past the last
            // threshold.
            if ((harvestQ + Convert.ToInt32(param)) >= finalAim) {
                harvestQ = finalAim;
            } else {
                harvestQ += Convert.ToInt32(param);
            }
            currState = harvestQ;
            return Check();
        }
        
        Debug.Log("Achiev param == null");
        return 0;
    }

    protected override int GetUsageQ() {
        return harvestQ;
    }
}
