// Part of the Unity engine stand-in: Application (data folders, platform, level loading through the host), Screen.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public static class Application
    {
        // the setting that names the persistent data folder
        public const string DataPathVariable = "ARMORBLITZ_DATA_PATH";

        // for the host: builds the scene of that name (called after the old scene is cleared)
        public static Action<string> SceneLoader;

        // the folder named by ARMORBLITZ_DATA_PATH, else ArmorBlitz under the system temp folder; created if missing
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "ArmorBlitz");
                path = Path.GetFullPath(path).TrimEnd('/', '\\');
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // the program's own folder
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;

        // Clears the scene and has the host build the named one: at the end of the frame when called inside one
        // (the rest of the frame still sees the old scene, as in Unity), at once when called between frames.
        public static void LoadLevel(string name)
        {
            if (Engine.InFrame) Engine.AtEndOfFrame(() => LoadNow(name));
            else LoadNow(name);
        }

        internal static void LoadNow(string name)
        {
            Engine.ClearScene();
            if (SceneLoader == null) Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene loader is set");
            else SceneLoader(name);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
