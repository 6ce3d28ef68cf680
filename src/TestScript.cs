using BestHTTP;
using WellaVio;
using UnityEngine;
using UnityEngine.Networking;

public class TestScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Logs the network flags, then test-loads one prefab and logs the name of the object it
        // gets back.
        Debug.Log(AppConfig.IsNet);
        Debug.Log(AppConfig.GetNetState());
        MonoSingleton<AssetBundlesManager>.Instance.LoadInstantiateGameObject("", "Assets/AssetBundles/Game/boardItem.prefab", (str, obj) =>
          {
              Debug.Log($"Loaded {str} obj {obj.name}");
          },true);
       
    }

    // Update is called once per frame
    void Update()
    {
    }
}
