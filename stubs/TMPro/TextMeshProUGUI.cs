// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): a UI label, no rendering.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
