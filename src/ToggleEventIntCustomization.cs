/*
 * Forwards any toggle change, whether on or off, as an int event carrying the fixed PageInd.
 */
using UnityEngine;
using UnityEngine.Events;

public class ToggleEventIntCustomization : MonoBehaviour
{
    [System.Serializable]
    public class IntCallback : UnityEvent<int> { }


    public int PageInd;
    public IntCallback onClickEvent;
    public void ToggleButtonPressed(bool active)
    {
        ChangePageByInd(PageInd);
    }

    public void ChangePageByInd(int id)
    {
        if (onClickEvent != null)
        {
            onClickEvent.Invoke(id);
        }
    }
}
