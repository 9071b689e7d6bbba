// Stands in for the Unity engine: scene loading (UnityEngine.SceneManagement).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
