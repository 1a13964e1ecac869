/*
 * The field's camera: it looks at the middle of the field's slots, zoomed so that the field fills
 * the field area of the screen.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour
{
    public static GameCamera main;

    void Awake()
    {
        main = this;
    }

    public void OnScreenResize()
    {
        if (Slot.all.Count == 0 || FieldArea.size.y <= 0)
            return;
        Vector2 min = new Vector2(Slot.all.Keys.Min(x => x.x), Slot.all.Keys.Min(x => x.y));
        Vector2 max = new Vector2(Slot.all.Keys.Max(x => x.x), Slot.all.Keys.Max(x => x.y));
        Vector2 fieldSize = max - min + Vector2.one;
        transform.position = new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, transform.position.z);
        float areaShare = FieldArea.size.y / FieldArea.screen_size.y;
        float height = Mathf.Max(fieldSize.y, fieldSize.x * FieldArea.size.y / FieldArea.size.x);
        GetComponent<Camera>().orthographicSize = height / areaShare / 2;
    }

    /// <summary>
    /// The camera goes back to the whole field.
    /// </summary>
    public void ShowField()
    {
        OnScreenResize();
    }
}
