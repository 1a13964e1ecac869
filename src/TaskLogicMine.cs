/*
 * Task logic with no behaviour beyond TaskLogicBase; both overrides only call the base.
 */
using TMPro;
using UnityEngine;

public class TaskLogicMine :
    TaskLogicBuilding
{
    public TaskLogicMine() : base() { }

    protected override void UpdateTaskCell()
    {
        base.UpdateTaskCell();
    }

    protected override void OnClick()
    {
        base.OnClick();
    }
}
