/*
 * Boots the game from Awake: it keeps the screen awake, empties the CaptureScreen folder, listens
 * once for message 1018 so it can open LogoPage, and attaches every type in Assembly-CSharp marked
 * with StartManagerAttribute to one shared MonoSingletonRoot object.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
namespace WellaVio.Game {
	public class GameEnter : MonoBehaviour, ZLMsg.IMsgReceiver
	{
    private void Awake()
    {
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
      Application.runInBackground = false;
      DeleteOldFile();
      // Registered before StartManager adds components, so a 1018 message sent while they start up
      // is still caught.
      ZLMsg.MsgDispatcher.RegisterLogicMsg(this, 1018, LoadedUIConfig);
      StartManager();
    }

    private void LoadedUIConfig(ZLMsg.IMsgParam obj)
    {
      // Unregistering first makes LogoPage open only once.
      ZLMsg.MsgDispatcher.UnRegisterLogicMsg(this, 1018, LoadedUIConfig);
      LoadLogoPage();
    }

    private void Start() => LogTool.Instance.Log("Start");

    private void LoadLogoPage() => UIManager.Instance.OpenUI("LogoPage");

    private void StartManager()
    {
      foreach (Type type in Assembly.Load("Assembly-CSharp").GetTypes())
      {
        if (type.GetCustomAttribute<StartManagerAttribute>() != null)
        {
          // Find reuses the root once it exists, so all marked types share one GameObject.
          GameObject gameObject = GameObject.Find("MonoSingletonRoot");
          if (gameObject == null)
            gameObject = new GameObject("MonoSingletonRoot");
          gameObject.AddComponent(type);
        }
      }
    }

    private void Update()
    {
      if (!Input.GetKeyDown(KeyCode.C))
        return;
      AudioManager.Instance.PlayCommonAudio("/Click.wav", () => Debug.Log("Click Played"));
    }

    private void DeleteOldFile()
    {
      DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "/CaptureScreen");
      if (!directoryInfo.Exists)
        return;
      // Only the entries are deleted; the folder itself stays.
      foreach (FileSystemInfo fileSystemInfo in directoryInfo.GetFileSystemInfos())
        File.Delete(fileSystemInfo.FullName);
    }
  }
}
