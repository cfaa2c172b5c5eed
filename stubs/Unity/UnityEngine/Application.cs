// Stand-in for UnityEngine.Application (first part): logs and Quit. Part of the Unity stand-in.
using System;

namespace UnityEngine
{
    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        static bool cancelQuit;

        internal static void RaiseLog(string text, string trace, LogType type)
        {
            logMessageReceived?.Invoke(text, trace, type);
            logMessageReceivedThreaded?.Invoke(text, trace, type);
        }

        public static void Quit() => Quit(0);
        /// <summary>
        /// The exit code is ignored and the process keeps running, unlike a Unity player, which
        /// closes.
        /// </summary>
        public static void Quit(int exitCode)
        {
            cancelQuit = false;
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                    if (!f()) return;
            quitting?.Invoke();
            EngineHost.Quit();
        }
        public static void CancelQuit() => cancelQuit = true;
        internal static void ResetEvents() { logMessageReceived = null; logMessageReceivedThreaded = null; wantsToQuit = null; quitting = null; }
    }
}
