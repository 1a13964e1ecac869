// Stand-in for UnityEngine.Renderer and SpriteRenderer (Unity engine): the sprite, colour and drawing order kept as plain state, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool enabledValue = true;
        [SerializeField] int sortingOrderValue;

        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public int sortingOrder { get => sortingOrderValue; set => sortingOrderValue = value; }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite spriteValue;
        [SerializeField] Color colorValue = Color.white;

        public Sprite sprite { get => spriteValue; set => spriteValue = value; }
        public Color color { get => colorValue; set => colorValue = value; }
    }
}
