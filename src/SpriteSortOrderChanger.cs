/*
 * Lifts an object's sprites over the others while it flies, and puts them back.
 */
using UnityEngine;

public class SpriteSortOrderChanger : MonoBehaviour
{
    public int OrderStep = 100;

    public void IncreaseOrder()
    {
        ChangeOrder(OrderStep);
    }

    public void DecreaseOrder()
    {
        ChangeOrder(-OrderStep);
    }

    void ChangeOrder(int step)
    {
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true))
            sprite.sortingOrder += step;
    }
}
