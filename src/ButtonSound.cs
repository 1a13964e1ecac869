/*
 * Plays a named UI sound through AudioAssistant when the pointer enters, presses or clicks the
 * required Button; exit, release and selection make no sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Добавляет аудио сопровождение для кнопок
/// </summary>

[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
{
	// Use this for initialization
	void Start ()
	{
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButtonEnter");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButton");
    }

    /// <summary>
    /// A normal tap raises both pointer-down and click, so it plays UIButtonDown and then UIButton.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        AudioAssistant.Shot("UIButtonDown");
    }
	
	// Update is called once per frame
	void Update ()
	{	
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
}
