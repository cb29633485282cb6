// Stand-in of the Unity engine's scene manager: LoadScene drops the scene's objects (but those
// kept by DontDestroyOnLoad) at the end of the frame and builds the scene registered by the host.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}
