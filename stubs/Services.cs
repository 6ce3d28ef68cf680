// Stand-ins for the services and devices the game calls: Unity Ads, Nice Vibrations, the Lua side, and the
// BestHTTP / UnityEngine.Networking imports. None is the real thing: there is no ad network, no motor, no Lua
// runtime and no HTTP use.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>No ad to show: the rewarded ad is reported as watched.</summary>
        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(ShowResult.Finished);
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success }

    public static class MMVibrationManager
    {
        /// <summary>No motor: prints the haptic asked for.</summary>
        public static void Haptic(HapticTypes type) => Console.WriteLine($"[vibrate] {type}");
    }
}

namespace BestHTTP
{
    /// <summary>Empty: TestScript only imports the namespace.</summary>
    public class HTTPRequest { }
}

namespace UnityEngine.Networking
{
    /// <summary>Empty: TestScript only imports the namespace.</summary>
    public class UnityWebRequest { }
}

namespace WellaVio
{
    /// <summary>The project ships no Lua side: starting it only sends 1001, the Lua side's "started".</summary>
    public class LuaManager
    {
        public static LuaManager Instance { get; } = new LuaManager();
        public void StartLua() => ZLMsg.MsgDispatcher.SendLogicMsg(null, 1001);
    }
}
