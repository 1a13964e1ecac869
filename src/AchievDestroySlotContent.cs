/*
 * Keeps a running count, capped at the sum of all tier aims, and reports the next claimable reward
 * tier from it. initFromJsonObj converts the saved value to an int and feeds it through
 * SetNewData, which adds it, stores it as currState and calls Check.
 */
using System;
using UnityEngine;

public class AchievDestroySlotContent : AchievBase {
    int destroingQ;
    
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

        // -1 marks that every reward is taken. Otherwise the first reached tier not yet taken
        // becomes NeedTakeCup, counted from 1.
        if (takenCups == isRewardToken.Length) {
            NeedTakeCup = -1;
        } else {
            for (int i = 0; i < requirement.aimArray.Length; i++) {
                int cupAim = requirement.aimArray[i];
                for (int j = (i - 1); j >= 0; j--) {
                    cupAim += requirement.aimArray[j];
                }
                if (destroingQ >= cupAim && !isRewardToken[i]) {
                    NeedTakeCup = i + 1;
                    break;
                }
            }
        }
        return NeedTakeCup;
    }
    
    public override int initFromJsonObj(object param) {
        int destroyingOrig = Convert.ToInt32(param);
        return SetNewData(destroyingOrig);
    }

    public override int SetNewData(object param) {
        if (param != null) {
            int finalAim = 0;
            for (int i = requirement.aimArray.Length - 1; i >= 0; i--) {
                finalAim += requirement.aimArray[i];
            }
            // Example with aims {3,7}: the final aim is 10, so a count of 8 plus 5 is stored as
            // 10.
            if ((destroingQ + Convert.ToInt32(param)) >= finalAim) {
                destroingQ = finalAim;
            } else {
                destroingQ += Convert.ToInt32(param);
            }
            currState = destroingQ;
            return Check();
        }
        
        Debug.Log("AchievBooster param == null");
        return 0;
    }

    protected override int GetUsageQ() {
        return destroingQ;
    }
}
