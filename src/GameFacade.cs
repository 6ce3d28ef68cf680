/*
 * Base class for a game mode, with virtual hooks for starting, passing, failing, replaying and
 * saving or loading progress. Success and Failed both open GamePassPage with a result flag, and
 * only Success also sends PASS_GAME. Replay calls GameFinish and then StartGame with the stored
 * config, so subclasses get a teardown before each restart. CaptureScreenshot is a coroutine that
 * writes the current frame to disk as a PNG.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZLMsg;
using WellaVio;
using System.IO;

public class GameFacade : MonoBehaviour, IMsgSender, IMsgReceiver
{
    protected GameLevelConfig curLevelConfig;
    protected bool isReplay;
    protected int gameType;

    public virtual void StartGame(GameLevelConfig _config)
    {
        curLevelConfig = _config;
    }

    public virtual void Success()
    {
        // isReplay is cleared on a pass and set again only by Replay.
        isReplay = false;
        MonoSingleton<LogTool>.Instance.Log("过关");
        MsgDispatcher.SendLogicMsg(this, SendLogicMsg.PASS_GAME);
        PassGameUIParam par = new PassGameUIParam()
        {
            result = true
        };
        MonoSingleton<UIManager>.Instance.OpenUI("GamePassPage", par);
    }

    public virtual void Failed()
    {
        MonoSingleton<LogTool>.Instance.Log("失败");
        PassGameUIParam par = new PassGameUIParam()
        {
            result = false
        };
        MonoSingleton<UIManager>.Instance.OpenUI("GamePassPage", par);
    }

    public virtual void BackOff()
    {

    }

    public virtual void Replay()
    {
        isReplay = true;
        GameFinish();
        StartGame(curLevelConfig);
    }

    public virtual void GameFinish()
    {

    }

    public virtual void SaveProgress(bool isSaveLocal = true)
    {

    }

    public virtual void LoadProgress()
    {

    }

    public IEnumerator CaptureScreenshot(string captFolder, string fileName)
    {
        // wait till the end of the frame, then take a screenshot
        yield return new WaitForEndOfFrame();
        Texture2D tex = ScreenCapture.CaptureScreenshotAsTexture();
        tex.Apply();
        byte[] data = tex.EncodeToPNG();
        // The texture is destroyed as soon as its PNG bytes are encoded, because only the bytes
        // are needed.
        Destroy(tex);
        if (!Directory.Exists(captFolder))
        {
            Directory.CreateDirectory(captFolder);
        }

        // The path is built by plain concatenation, so captFolder must end with a separator.
        File.WriteAllBytes(captFolder + fileName, data);
    }
}
