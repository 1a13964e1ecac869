/*
 * The popup of an unlocked collection card: the collectable's title, description and picture.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the given building's popup text and picture, replacing whatever an earlier card left in
/// the container.
/// </summary>
public class WinCollectionItemPopup : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public Transform ImageContainer;

    public void SetCollectionItem(Building building)
    {
        Title.text = building.PopupTitle.GetText();
        Description.text = building.PopupDescription.GetText();
        // Removes the pictures of cards shown before, so the new one doesn't stack on top of them.
        foreach (Transform child in ImageContainer)
        {
            Destroy(child.gameObject);
        }
        // A building without a PopupImage leaves the container empty; otherwise its copy sits at
        // the container's origin.
        if (building.PopupImage)
        {
            Instantiate(building.PopupImage, ImageContainer).transform.localPosition = Vector3.zero;
        }
    }
}
