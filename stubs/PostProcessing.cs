// Stand-in for the Post Processing package's volume: it renders no effect; it keeps its weight.
namespace UnityEngine.Rendering.PostProcessing;

public class PostProcessVolume : MonoBehaviour
{
    public float weight;
}
