/*
 * Sets the child named SignImage to the success sprite for Green or the warning sprite for Red,
 * searching for it on every call. None, or a missing child, leaves the sprite unchanged.
 */
using UnityEngine;

public class SignSprite : MonoBehaviour {
    //*** Field ***////
	public Sprite SuccessSprite;
	public Sprite WarningSprite;
	 
    //*** Properties ***//
    //*** Methods ***//
    public void SetImage(BuildingSign.SignType type) {
        var mark = transform.FindDeepChild("SignImage", true);
        if (mark) {
			switch (type) {
				case BuildingSign.SignType.Green:
					mark.GetComponent<SpriteRenderer>().sprite = SuccessSprite;
					break;
				case BuildingSign.SignType.Red:
					mark.GetComponent<SpriteRenderer>().sprite = WarningSprite;
					break;
			}
        }
    }
}
