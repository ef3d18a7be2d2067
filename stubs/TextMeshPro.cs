// Stand-in for TextMesh Pro's UI text: it draws nothing; the scripts only turn it on and off.
namespace TMPro;

public class TextMeshProUGUI : UnityEngine.Behaviour { }
