/*
 * A subclass adding nothing to AchievParamBase; it differs only by type.
 */
using UnityEngine;

public class AchievParamDestroySlotContent : AchievParamBase
{
    
}
