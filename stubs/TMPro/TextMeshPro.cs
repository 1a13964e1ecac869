// Stand-in for TMPro.TextMeshPro (TextMeshPro): a world-space label, no rendering.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
