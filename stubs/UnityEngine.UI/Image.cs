// Stand-in for UnityEngine.UI.Image (Unity UI): sprite and fill amount, no rendering.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite spriteValue;
        [SerializeField] float fillAmountValue = 1f;

        public Sprite sprite { get => spriteValue; set => spriteValue = value; }
        public float fillAmount { get => fillAmountValue; set => fillAmountValue = Mathf.Clamp01(value); }
    }
}
