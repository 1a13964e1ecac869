/*
 * Plays interface sounds for a TMP_Dropdown, each followed by a debug log line. A value change and
 * pointer entry play UIButton, a click plays UIButtonEnter and a press plays UIButtonDown; exit,
 * release and select handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TMPro.TMP_Dropdown))]
public class TMPDropdownSound : UnityEngine.MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
{
    void OnEnable()
    {
        // A new lambda is added on each enable. OnDisable clears every listener on onValueChanged,
        // which keeps re-enables from stacking sounds but also drops listeners added elsewhere.
        GetComponent<TMPro.TMP_Dropdown>().onValueChanged.AddListener((int a) =>
        {
            AudioAssistant.Shot("UIButton");
            UnityEngine.Debug.Log("DRD---onValueChanged");
        });
        UnityEngine.Debug.Log("DRD---AddListeners");
    }

    void OnDisable()
    {
        GetComponent<TMPro.TMP_Dropdown>().onValueChanged.RemoveAllListeners();
        UnityEngine.Debug.Log("DRD---RemoveAllListeners");
    }

    #region IPointerClickHandler Members

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButton");
                UnityEngine.Debug.Log("DRD---OnPointerEnter");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButtonEnter");
                UnityEngine.Debug.Log("DRD---OnPointerClick");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButtonDown");
                UnityEngine.Debug.Log("DRD---OnPointerDown");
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
