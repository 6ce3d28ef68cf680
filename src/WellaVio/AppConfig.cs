/*
 * Holds global settings as static fields that any code may change, and reads network reachability
 * from Unity; Extensions turns JSON text into a typed object through LitJson.
 */
using LitJson;
using UnityEngine;

namespace WellaVio
{
    public static class AppConfig
    {
        public static string ResPath = "Assets/AssetBundles";

        public static bool isVibrate = true;

        public static bool isGravityInduction = true;

        public static bool IsEmulation = false;

        public static bool isLua = false;

        public static bool isHaveAds = true;

        public static bool IsNet
        {
            // Carrier and local-network reachability both count as online; only NotReachable gives
            // false.
            get { return GetNetState() != NetworkReachability.NotReachable; }
        }

        public static NetworkReachability GetNetState()
        {
            return Application.internetReachability;
        }
    }

    public static class Extensions
    {
        public static T EncodeToObject<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }
    }
}
