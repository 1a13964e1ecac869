/*
 * Plays interface sounds on a Toggle: UIButtonEnter on pointer entry, UIButton on click and
 * UIButtonDown on press. Exit, release and select do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleSound : UnityEngine.MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
{
    #region IPointerClickHandler Members

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButtonEnter");
    }

    /// <summary>
    /// A single press and release over the toggle plays both the down and the click sounds.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButton");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButtonDown");
    }

    public void OnPointerExit(PointerEventData evd)
    {
    }

    public void OnPointerUp(PointerEventData evd)
    {
    }

    public void OnSelect(BaseEventData evd)
    {
    }

    #endregion
}
