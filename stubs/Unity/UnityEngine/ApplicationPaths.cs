// Stand-in for UnityEngine.Application (paths, version, platform, user authorization) and
// SystemInfo. Settings: UNITY_DATA (persistentDataPath), UNITY_APP_VERSION (version).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static partial class Application
    {
        static string Dir(string path) { Directory.CreateDirectory(path); return path.Replace('\\', '/'); }
        static string BaseDir => AppContext.BaseDirectory.TrimEnd('/', '\\').Replace('\\', '/');

        /// <summary>UNITY_DATA, else ~/.program-unity-data; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unity puts this in a per-company, per-product folder; this stub uses UNITY_DATA
                // or one fixed folder in the home directory.
                var env = Environment.GetEnvironmentVariable("UNITY_DATA");
                return Dir(string.IsNullOrEmpty(env)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program-unity-data")
                    : Path.GetFullPath(env)).TrimEnd('/');
            }
        }
        public static string streamingAssetsPath => BaseDir + "/StreamingAssets";
        /// <summary>
        /// A Unity Windows or Linux player returns the executable's _Data folder here, but this
        /// stub returns the program's base folder, and streamingAssetsPath follows it.
        /// </summary>
        public static string dataPath => BaseDir;
        public static string temporaryCachePath => Dir(Path.Combine(Path.GetTempPath(), "program-unity-cache"));
        public static string version
        {
            // Without UNITY_APP_VERSION this is a fixed 1.0.0, whereas Unity returns the version
            // set in Player Settings.
            get { var v = Environment.GetEnvironmentVariable("UNITY_APP_VERSION"); return string.IsNullOrEmpty(v) ? "1.0.0" : v; }
        }
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        // Desktop players grant both at once, as Unity does outside the web and mobile players.
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class SystemInfo
    {
        /// <summary>SHA-1 of the machine id (or machine name): the same on every run on this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }
    }
}
