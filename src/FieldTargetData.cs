using Berry.Common;
using Berry.Utils;
using UnityEngine;
#if UNITY_IPHONE || UNITY_EDITOR
#endif

public class FieldTargetData
{
    public System.Func<bool> successFunc = null;
    public System.Func<bool> failFunc = null;
    public FieldTarget targetType;
    public bool alreadyReached = false;
    public string targetObjectName;

    public FieldTargetData(FieldTarget target, string targetObjName, System.Func<bool> success, System.Func<bool> failed = null)
    {
        successFunc = success;
        failFunc = failed;
        targetType = target;
        targetObjectName = targetObjName;
    }
}
