// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): there are no scene
// files; LoadScene has the host's Engine.buildScene build the level again at the end of the frame.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex;
}

public static class SceneManager
{
    internal static int activeIndex;
    public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex };
    public static void LoadScene(int sceneBuildIndex) => Engine.sceneToLoad = sceneBuildIndex;
}
