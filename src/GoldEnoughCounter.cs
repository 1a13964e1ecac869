/*
 * Shows how many coins the player lacks for the price being paid (Price, set by the page that
 * asks for the coins).
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class GoldEnoughCounter : MonoBehaviour
{
    public static int Price;

    public int YouNeed
    {
        get
        {
            return Mathf.Max(0, Price - ProfileAssistant.main.local_profile["seed"]);
        }
    }

    void OnEnable()
    {
        GetComponent<TextMeshProUGUI>().text = YouNeed.ToString();
    }
}
