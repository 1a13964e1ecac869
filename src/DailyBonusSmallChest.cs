/*
 * Switches a small chest slot between its today and idle look by playing the named clip on the
 * first Animation found under ChestContainer; slots without an Animation stay unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyBonusSmallChest : MonoBehaviour
{
    public TextMeshProUGUI DayText;
    public string TodayAnimation = "";
    public string IdleAnimation = "";
    public GameObject ChestContainer;

    public void MakeItToday()
    {
        Animation animation = ChestContainer.GetComponentInChildren<Animation>();
        if(animation)
        animation.Play(TodayAnimation);
    }

    public void MakeItIdle()
    {
        Animation animation = ChestContainer.GetComponentInChildren<Animation>();
        if (animation)
        animation.Play(IdleAnimation);
    }
}
