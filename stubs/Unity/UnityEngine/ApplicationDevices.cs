// Stand-in for UnityEngine.Application's device permissions (a desktop build: always granted) and the
// RuntimePlatform values. The paths and the rest of Application are in the other Application files.
namespace UnityEngine
{
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static partial class Application
    {
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
    }
}
