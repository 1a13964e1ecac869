/*
 * Counts profile levels whose Stage is above zero and reports the next claimable reward tier from
 * that count. The count is recomputed from ProfileAssistant on every Check and SetNewData call.
 * SetNewData ignores its parameter, and initFromJsonObj only returns 0. PassMapData is a plain
 * holder of three counters.
 */
using System;
using System.Linq;
using UnityEngine;

public class AchievPassDiffLevels : AchievBase
{
    int passLevelsQ;
    
    public override int Check()
    {
        var levelsContainer = ProfileAssistant.main.local_profile.levels.container;
        // An empty container yields 0. This count is not capped, unlike the one in SetNewData.
        passLevelsQ = levelsContainer.Count > 0 ? levelsContainer.Values.Count(x => x.Stage > 0) : 0;
            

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
            for (int i = 0; i < requirement.aimArray.Length; i++) {
                int cupAim = requirement.aimArray[i];
                for (int j = (i - 1); j >= 0; j--) {
                    cupAim += requirement.aimArray[j];
                }
                if (passLevelsQ >= cupAim && !isRewardToken[i]) {
                    NeedTakeCup = i + 1;
                    break;
                }
            }
        }
        return NeedTakeCup;
    }
    
    public override int initFromJsonObj(object param) {
        return 0;
    }

    public override int SetNewData(object param) {
        passLevelsQ = ProfileAssistant.main.local_profile.levels.container.Values.Count(x => x.Stage > 0);
        
        int finalAim = 0;
        for (int i = requirement.aimArray.Length - 1; i >= 0; i--) {
            finalAim += requirement.aimArray[i];
        }
        // The count is capped at the sum of all aims; for example, 40 passed levels with aims
        // {10,20} store 30. Check then recounts without the cap.
        if ((passLevelsQ) >= finalAim) {
            passLevelsQ = finalAim;
        } 
        currState = passLevelsQ;
        return Check();
    }

    protected override int GetUsageQ() {
        return passLevelsQ;
    }
}

public class PassMapData {
    public int mapQ {
        get;
        set;
    }
    public int totalQ {
        get;
        set;
    }
    public int passedQ {
        get;
        set;
    }
}
