/*
 * Tracks collected amounts of three resource kinds and reports which reward tier can be claimed. A
 * tier counts as reached only when every tracked resource is at or above its cumulative aim.
 * initFromJsonObj parses a JSON object of resource name to amount, or uses an empty one, and
 * passes it to SetNewData. SetNewData adds the amounts to the stored totals, caps them, stores
 * them as currState and calls Check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class AchievCollectResources : AchievBase
{
    /// <summary>
    /// Keys are lowercased enum names. Only these keys survive SumOfDict, since it iterates the
    /// first dictionary, which is always resourcesQ.
    /// </summary>
    public Dictionary<string, int> resourcesQ = new Dictionary<string, int>()
    {
        { BuildingResourceType.Wood.ToString().ToLower(), 0 },
        { BuildingResourceType.Mana.ToString().ToLower(), 0 },
        { BuildingResourceType.Gem.ToString().ToLower(), 0 },
    };
    
    public override int Check()
    {
        int takenCups = 0;
        for (int i = 0; i < isRewardToken.Length; i++) {
            if (isRewardToken[i]) {
                takenCups++;
            } else {
                break;
            }
        }

        if (takenCups == isRewardToken.Length) {
            NeedTakeCup = -1;
        } else {
            for (int i = 0; i < requirement.aimArray.Length; i++) {
                int cupAim = requirement.aimArray[i];
                for (int j = (i-1); j >= 0; j--) {
                    cupAim += requirement.aimArray[j];
                }

                if (CompareResult(cupAim, resourcesQ) && !isRewardToken[i]) {
                    
                    NeedTakeCup = i + 1;
                    break;
                }
                
            }
        }
        return NeedTakeCup;
    }

    /// <summary>
    /// Returns true only if every value is at least digitToCompare, so the smallest resource
    /// decides. An empty dictionary returns true.
    /// </summary>
    private bool CompareResult(int digitToCompare, Dictionary<string, int> dictToCompare) {
        bool ret = true;
        foreach (KeyValuePair<string,int> kvp in dictToCompare)
        {
            if (kvp.Value < digitToCompare) {
                ret = false;
            }
        }
        return ret;
    }

    /// <summary>
    /// Builds a new dictionary with the keys of first only. Keys that appear only in second are
    /// dropped, and keys missing from second count as zero.
    /// </summary>
    private Dictionary<string, int> SumOfDict(Dictionary<string, int> first, Dictionary<string, int> second) {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        foreach (KeyValuePair<string,int> kvp in first)
        {
            int secondValue = 0;
            if (second.ContainsKey(kvp.Key)) {
                secondValue = second[kvp.Key];
            }
            ret.Add(kvp.Key, kvp.Value + secondValue);
        }
        return ret;
    }
    
    
    public override int initFromJsonObj(object param)
    {
        Dictionary<string, int> resQuantity;

        if (param != null) {
            resQuantity = JsonConvert.DeserializeObject<Dictionary<string, int>>(param.ToString());
        }
        else {
            resQuantity = new Dictionary<string, int>();
        }
        return SetNewData(resQuantity);
    }

    public override int SetNewData(object param) {
        if (param != null) {
            int finalAim = 0;
            for (int i = requirement.aimArray.Length - 1; i >= 0; i--) {
                finalAim += requirement.aimArray[i];
            }
            // Once every resource would reach the final aim, all of them are set to exactly that
            // aim. For example, aims {10,20} give 30, and summed totals {wood 25, mana 40, gem 31}
            // stay uncapped because wood is short. Totals {35, 40, 31} all become 30.
            if (CompareResult(finalAim, SumOfDict(resourcesQ, (Dictionary<string, int>) param))) {
                resourcesQ = GetFinalAimDict(finalAim);
            } else {
                resourcesQ = SumOfDict(resourcesQ, (Dictionary<string, int>) param);
            }
            currState = resourcesQ;
            return Check();
        }
        
        Debug.Log("AchievBooster param == null");
        return 0;
    }

    private Dictionary<string, int> GetFinalAimDict(int finalAim) {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        foreach (KeyValuePair<string,int> kvp in resourcesQ)
        {
            ret.Add(kvp.Key, finalAim);
        }

        return ret;
    }

    /// <summary>
    /// Takes the minimum across resources, matching how CompareResult judges a tier.
    /// </summary>
    protected override int GetUsageQ() {
        return resourcesQ.Values.Min();
    }
}
