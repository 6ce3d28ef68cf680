/*
 * Drives the game through the Game and Engine helpers to check the settings page, tilt steering,
 * the help and guide pages, log and screenshot cleanup, the facade's pass page and screenshot
 * capture, post-effect material caching and a test script. AppConfig and AudioManager keep static
 * values across starts and across tests, so tests that change them set them back. Passing the same
 * folder from Game.NewData to Game.Start a second time acts as a relaunch that reads back what was
 * saved.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WellaVio;
using Xunit;
using ZLMsg;
using Object = UnityEngine.Object;

public class SettingsTests
{
    [Fact]
    public void SettingsChangeVolumesAndFlagsAndComeBackOnNextStart()
    {
        // The same data folder is reused at the second start, so settings saved here must be
        // loaded again from disk.
        string data = Game.NewData();
        Game.Start(data);
        Game.Click("setting_btn");
        Assert.Equal(1f, Game.Find<Slider>("bgmSetting").value);
        Game.Find<Slider>("bgmSetting").value = 0.3f;
        Game.Find<Slider>("audioSetting").value = 0.5f;
        Game.Find<Toggle>("isVibrate").isOn = false;
        Game.Find<Toggle>("isGravity").isOn = false;
        // Moving the slider must reach the playing background track right away, not only the
        // stored value.
        Assert.Equal(0.3f, AudioManager.Instance.CurrentBGM["bgm_bg"].m_AudioSource.volume, 3);
        Assert.False(AppConfig.isVibrate);
        Game.Click("backBtn");
        Assert.Null(UIManager.Instance.GetUI("GameSettingPage"));
        // These lines reset the static values to their defaults, so the checks after the relaunch
        // only pass if the saved settings are loaded again.
        AppConfig.isVibrate = AppConfig.isGravityInduction = true;
        AudioManager.bgmVolum = AudioManager.audioVolum = 1;

        Game.Start(data);
        Assert.Equal(0.5f, AudioManager.audioVolum, 3);
        Assert.False(AppConfig.isVibrate);
        Assert.False(AppConfig.isGravityInduction);
        Game.Click("setting_btn");
        Assert.Equal(0.3f, Game.Find<Slider>("bgmSetting").value, 3);
        Assert.False(Game.Find<Toggle>("isGravity").isOn);
    }

    [Fact]
    public void TiltSteersRingsWhenOnElseTheyArePushedDown()
    {
        Game.Start();
        RingController ring = Game.Rings.Single();
        Input.acceleration = new Vector3(1, 0, 0);
        AppConfig.isGravityInduction = true;
        Engine.Run(0.5f);
        Assert.True(ring.m_Rigidbody.velocity.x > 0.3f);
        // With tilt off, the sideways acceleration set above is still present but must give no
        // sideways speed, only a downward push.
        AppConfig.isGravityInduction = false;
        Game.Place(ring, ring.transform.position);
        Engine.Run(0.5f);
        Assert.True(ring.m_Rigidbody.velocity.y < -0.3f);
        Assert.Equal(0f, ring.m_Rigidbody.velocity.x, 3);
        // The flag is static, so it is turned back on for later tests.
        AppConfig.isGravityInduction = true;
    }

    [Fact]
    public void HelpShowsNameAndVersionClosesAndOpensGuide()
    {
        Game.Start();
        Game.Click("help_btn");
        Assert.Equal(Application.productName, Game.Find<Text>("productName").text);
        Assert.Equal("v1.0", Game.Find<Text>("version").text);
        Game.Click("backBtn");
        Assert.Null(UIManager.Instance.GetUI("HelpPage"));
        // A guide page opens on start, so it is closed here; the check below then sees the guide
        // that guideBtn opens.
        UIManager.Instance.GetUI("GuidePage").Close();
        Game.Click("help_btn");
        Game.Click("guideBtn");
        Assert.Null(UIManager.Instance.GetUI("HelpPage"));
        Assert.True(Game.Find<GuidePage>("GuidePage").left_guide.activeSelf);
    }

    [Fact]
    public void GuideRunsThroughGameButtonsAndStaysAwayOnceDone()
    {
        string data = Game.NewData();
        Game.Start(data);
        var guide = Game.Find<GuidePage>("GuidePage");
        Assert.True(guide.left_guide.activeSelf);
        // The wrong button keeps the left step showing; each step moves on only with its own
        // button.
        Game.Click("right_Btn");
        Assert.True(guide.left_guide.activeSelf);
        Game.Click("left_btn");
        Assert.True(guide.right_guide.activeSelf);
        Game.Click("right_Btn");
        Assert.True(guide.gravityGuide.activeSelf);
        Game.Click("nextBtn");
        Assert.True(guide.targetGuide.activeSelf);
        Game.Click("endGuideBtn");
        Assert.Null(UIManager.Instance.GetUI("GuidePage"));
        // Ending the guide stores the flag that lets the next start with the same data skip the
        // guide.
        Assert.Equal(1, PlayerPrefs.GetInt("IsGuide"));
        Game.Start(data);
        Assert.Null(UIManager.Instance.GetUI("GuidePage"));
    }

    [Fact]
    public void LogFileHasHeaderAndConsoleLinesAndOldFilesGo()
    {
        string data = Game.NewData();
        Directory.CreateDirectory(Path.Combine(data, "log"));
        Directory.CreateDirectory(Path.Combine(data, "CaptureScreen"));
        string old = Path.Combine(data, "log", "log_old.txt");
        File.WriteAllText(old, "");
        // The creation time is set a little over seven days back, and the check below expects
        // startup cleanup to delete a file this old.
        File.SetCreationTime(old, DateTime.Now.AddDays(-7.1));
        File.WriteAllText(Path.Combine(data, "CaptureScreen", "shot.png"), "");
        Game.Start(data);
        Debug.LogError("broken");
        Assert.False(File.Exists(old));
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "CaptureScreen")));
        string log = File.ReadAllText(LogTool.Instance.newlogPath);
        Assert.Contains("Identifier：" + Application.identifier, log);
        Assert.Contains("GraphicsDeviceName：Null Device", log);
        Assert.Contains("Log L:[PELDEREN]  GameLevelConfig 加载成功", log);
        Assert.Contains("Error E:broken", log);
    }

    /// <summary>
    /// An empty receiver, used only as the owner passed to RegisterLogicMsg.
    /// </summary>
    class PassReceiver : IMsgReceiver { }

    [Fact]
    public void GameFacadeOpensPassPageWithResultAndCapturesPng()
    {
        Game.Start();
        int passed = 0;
        MsgDispatcher.RegisterLogicMsg(new PassReceiver(), SendLogicMsg.PASS_GAME, p => passed++);
        var facade = new GameObject("facade").AddComponent<GameFacade>();
        // A failure shows the pass page with the success panel hidden and sends no PASS_GAME
        // message.
        facade.Failed();
        var page = Game.Find<GamePassPage>("GamePassPage");
        Assert.False(page.successPage.activeSelf);
        Assert.Equal(0, passed);
        RingController ring = Game.Rings.Single();
        Game.Click("replay_Btn");
        Engine.Run(1);
        Assert.Null(UIManager.Instance.GetUI("GamePassPage"));
        // Unity's bool conversion is false for a destroyed object, so replay must have destroyed
        // the old ring and spawned exactly one new ring.
        Assert.False(ring);
        Assert.Single(Game.Rings);
        facade.Failed();
        Game.Click("resurrection_Btn");
        Assert.Null(UIManager.Instance.GetUI("GamePassPage"));
        // Resurrection closes the page and keeps the current level.
        Assert.Equal(1, GameConfig.Instance.CurGameLevel);
        facade.Success();
        Assert.True(Game.Find<GamePassPage>("GamePassPage").successPage.activeSelf);
        Assert.Equal(1, passed);
        string folder = Path.Combine(Application.persistentDataPath, "CaptureScreen") + "/";
        facade.StartCoroutine(facade.CaptureScreenshot(folder, "shot.png"));
        // A single frame lets the capture coroutine write the file before its leading bytes are
        // checked.
        Engine.Frame();
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(folder + "shot.png").Take(4));
    }

    [Fact]
    public void PostEffectMaterialIsCachedAndNullWithoutShader()
    {
        Engine.Reset();
        var effect = new GameObject("camera").AddComponent<PostEffectBase>();
        // Adding the effect also brings a Camera onto the object.
        Assert.NotNull(effect.GetComponent<Camera>());
        Assert.Null(effect._Material);
        effect.shader = new Shader();
        Material material = effect._Material;
        Assert.NotNull(material);
        // Reading the property again returns the same cached material rather than building a new
        // one.
        Assert.Same(material, effect._Material);
        Assert.Equal(HideFlags.HideAndDontSave, material.hideFlags);
    }

    [Fact]
    public void TestScriptLogsNetworkAndLoadsBoardItem()
    {
        Game.Start();
        new GameObject("test").AddComponent<TestScript>();
        Engine.Run(0.1f);
        Assert.Contains(AppConfig.GetNetState().ToString(), Game.Logs);
        Assert.Contains("Loaded Assets/AssetBundles/Game/boardItem.prefab obj boardItem(Clone)", Game.Logs);
    }
}
