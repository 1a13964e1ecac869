/*
 * On enable, offers at most two coin cards around the amount the player still needs: the priciest
 * card below it and the cheapest card above it. Example: need 300 with cards of 100, 250, 500 and
 * 1000 shows 250 and 500. All other cards are hidden.
 */
using System;
using TMPro;
using UnityEngine;

public class winBuyCoins : MonoBehaviour
{
    [Serializable]
    public class GoldCardItem
    {
        public GameObject coinsInCard;
        public GameObject card;
    }

    [SerializeField]
    public GoldCardItem[] goldCards;

    void Start()
    {
    }

    void Update()
    {
        
    }

    void OnEnable()
    {
        var counter = transform.GetComponentInChildren<GoldEnoughCounter>(true);

        int diff = counter.YouNeed;

        GameObject minimumCanAfordCard = null;
        int minimumCanAfordCoins = 0;
        GameObject maximumCanAfordCard = null;
        int maximumCanAfordCoins = 0;

        foreach (GoldCardItem card in goldCards)
        {
            int cardCost;
            // A price text that does not parse counts as 0.
            System.Int32.TryParse(card.coinsInCard.GetComponent<TextMeshProUGUI>().text, out cardCost);

            GameObject cardObj = card.card;
            // Every card is hidden first; only the chosen ones are shown again.
            cardObj.SetActive(false);

            // A card costing exactly the needed amount fits neither branch, so it is never shown.
            if (cardCost < diff)
            {
                // Keeps the largest price below the need. A price of 0 never replaces the starting
                // 0.
                if (minimumCanAfordCoins < cardCost)
                {
                    minimumCanAfordCoins = cardCost;
                    minimumCanAfordCard = cardObj;
                }
            }

            if (cardCost > diff)
            {
                // 0 means no card above the need has been found yet; after that, the smaller price
                // wins.
                if (maximumCanAfordCoins == 0 || maximumCanAfordCoins > cardCost)
                {
                    maximumCanAfordCard = cardObj;
                    maximumCanAfordCoins = cardCost;
                }
            }
        }

        if (minimumCanAfordCard)
            minimumCanAfordCard.SetActive(true);

        if (maximumCanAfordCard)
            maximumCanAfordCard.SetActive(true);
    }
}
