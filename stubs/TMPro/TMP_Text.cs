// Stand-in for TMPro.TMP_Text (TextMeshPro): the label's text and colour gradient, no rendering.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string textValue = "";
        [SerializeField] VertexGradient colorGradientValue = new VertexGradient(Color.white, Color.white, Color.white, Color.white);

        public virtual string text { get => textValue; set => textValue = value ?? ""; }
        public VertexGradient colorGradient { get => colorGradientValue; set => colorGradientValue = value; }
    }
}
