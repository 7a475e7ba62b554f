// Stand-in for TextMesh Pro: TMPro.TextMeshProUGUI (the UI text component a scene adds; the game names only TMP_Text).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
