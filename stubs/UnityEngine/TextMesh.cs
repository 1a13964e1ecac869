// Stand-in for UnityEngine.TextMesh (Unity engine): a world-space label's text and character size, nothing is drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        [SerializeField] string textValue = "";
        [SerializeField] float characterSizeValue = 1f;

        public string text { get => textValue; set => textValue = value ?? ""; }
        public float characterSize { get => characterSizeValue; set => characterSizeValue = value; }
    }
}
