/*
 * The points a hit scored, floating up over the field where it happened for a second.
 */
using UnityEngine;

public class ScoreBubble : MonoBehaviour
{
    public float lifeTime = 1f;
    public float speed = 1f;

    public static void Bubbling(int score, Vector3 position, Color color, float scale)
    {
        ScoreBubble bubble = new GameObject("ScoreBubble").AddComponent<ScoreBubble>();
        bubble.transform.SetParent(Slot.folder, false);
        bubble.transform.position = position;
        bubble.transform.localScale = Vector3.one * scale;
        bubble.gameObject.AddComponent<TextMesh>().text = score.ToString();
        Destroy(bubble.gameObject, bubble.lifeTime);
    }

    void Update()
    {
        transform.position += Vector3.up * speed * Time.deltaTime;
    }
}
