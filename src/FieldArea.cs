/*
 * Copies the field rectangle's size, anchored position and parent size into static fields. It
 * provides one shared instance, found by search when none has registered yet.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class FieldArea : MonoBehaviour {

    static FieldArea _main;

    public static FieldArea main {
        get {
            if(!_main) {
                _main = FindObjectOfType<FieldArea>();
            }
            return _main;
        }
        set {
            _main = value;
        }
    }

    RectTransform rect;

    void Awake() {
        rect = transform as RectTransform;

        Image image = GetComponent<Image>();

        if(image) {
            // Any Image is hidden, so the rect only marks the field area without drawing.
            image.enabled = false;
        }
    }

    void OnEnable() {
        main = this;
        // Parameters are refreshed before the camera resize call, so any read of these statics
        // during that call sees current values.
        UpdateParameters();
        GameCamera.main.OnScreenResize();
    }

    public void UpdateParameters() {
        size = rect.rect.size;
        position = rect.anchoredPosition;
        screen_size = (rect.parent as RectTransform).rect.size;
    }

    public static Vector2 position = Vector2.zero;
    public static Vector2 size = Vector2.zero;
    public static Vector2 screen_size = Vector2.zero;
}
