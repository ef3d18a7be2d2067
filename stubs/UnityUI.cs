// Stand-in for Unity UI's Image: it draws nothing; it keeps its colour.
namespace UnityEngine.UI;

public class Image : Behaviour
{
    public Color color = new Color(1, 1, 1, 1);
}
