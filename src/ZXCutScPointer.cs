/*
 * A tutorial pointer (hand or arrow): it stands on its target, a UI object or a field slot,
 * shifted by its offset toward the side it points from.
 */
using Berry.Utils;
using UnityEngine;

public class ZXCutScPointer : MonoBehaviour
{
    public enum CutScPointerTargetType { None, UI, Field }

    public Transform target;
    public CutScPointerTargetType TargetType;
    public float PosOffset;
    public Side PointerDirectionPortrait = Side.Null;
    public Side PointerDirectionLandscape = Side.Null;

    void Update()
    {
        if (target == null)
            return;
        Side side = Screen.width > Screen.height ? PointerDirectionLandscape : PointerDirectionPortrait;
        transform.position = target.position + new Vector3(Utils.SideOffsetX(side), Utils.SideOffsetY(side)) * PosOffset;
    }
}
