// Part of the Unity engine stand-in: UnityEngine.SceneManagement (loads through Application's scene loader).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Application.LoadLevel(sceneName);
    }
}
