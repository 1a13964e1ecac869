/*
 * A component carrying a single public string, TypeAddition.
 */
using UnityEngine;

public class AchievParamBase : MonoBehaviour {
    public string TypeAddition;
}
