// Stand-in for UnityEngine.UI.Text (Unity UI): the label's text, no rendering.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string textValue = "";

        public virtual string text { get => textValue; set => textValue = value ?? ""; }
    }
}
