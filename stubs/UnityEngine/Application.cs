// Stand-in for the Unity engine's Application class: the data folder is set by the host
// (or the environment variable GAME_DATA_DIR), the app's identity comes from the host's settings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public static class Application
    {
        static string dataPath;

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
    }
}
