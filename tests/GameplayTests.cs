/*
 * xUnit tests that drive the game through the Game helpers and the stubbed engine, then check what
 * the player would see. They cover the air buttons and pooled bubbles, rings settling with combo
 * messages, passing and saving a level, deleting rings, the level map, background and fish, music,
 * the level counter, the message dispatcher and timers. Most tests begin with Game.Start, and the
 * dispatcher and timer tests only call Engine.Reset. Outcomes are read from live objects,
 * GameConfig.Instance, PlayerPrefs, captured console output and MsgDispatcher handlers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using WellaVio;
using Xunit;
using ZLMsg;
using Object = UnityEngine.Object;

public class GameplayTests
{
    /// <summary>
    /// Single throws unless exactly one GameCore exists.
    /// </summary>
    static GameCore Core => Object.FindObjectsOfType<GameCore>().Single();

    /// <summary>
    /// Gives the name of the one active combo image, and throws if none or several are active.
    /// </summary>
    static string ActiveMessage() => Game.Find<GameUIPage>("GameUIPage").niceImg.Single(i => i.gameObject.activeSelf).name;

    [Fact]
    public void AirButtonPushesEachRingOncePlaysSoundsAndBlowsPooledBubbles()
    {
        // The vibration call prints to the console, so output is captured to check for it and
        // restored in finally.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            Game.Start();
            Game.Level(1);
            RingController ring = Game.Rings.Single();
            // A gravity-free probe at the ring's spot gets the explosion the left button is
            // expected to apply, so the ring's change in x velocity can be checked against it.
            var probe = new GameObject("probe").AddComponent<Rigidbody>();
            probe.useGravity = false;
            probe.transform.position = ring.transform.position;
            probe.AddExplosionForce(80f, new Vector3(-8f, -4.5f), 20f, 6f);
            float before = ring.m_Rigidbody.velocity.x;
            Game.Find<Button>("left_btn").onClick.Invoke();
            // Background music is filtered out, and the rest is sorted so the order in which
            // sounds started does not matter.
            Assert.Equal(new[] { "btn", "water" }, AudioManager.Instance.AllAudioItem.Select(a => a.AudioName).Where(n => n != "bgm_bg" && !n.StartsWith("bgm")).OrderBy(n => n));
            Engine.Frame();
            // The explosion point lies left of and below the ring, so the push has a positive x
            // part; the values are compared to three decimal places.
            Assert.Equal(probe.velocity.x, ring.m_Rigidbody.velocity.x - before, 3);
            Assert.True(probe.velocity.x > 0);
            Assert.Contains("[vibrate] Selection", output.ToString());
            Engine.Run(0.2f);
            Assert.Equal(3, Object.FindObjectsOfType<Bubble>().Length);
            Engine.Run(2.5f);
            Assert.Empty(Object.FindObjectsOfType<Bubble>());
            Game.Click("right_Btn");
            Engine.Run(0.2f);
            // Counting inactive children too, three bubbles in all under the core means the second
            // blow reused the pooled bubbles rather than making new ones.
            Assert.Equal(3, Core.GetComponentsInChildren<Bubble>(true).Length);
        }
        finally { Console.SetOut(console); }
    }

    [Fact]
    public void RingsSettleAfterOneUnbrokenSecondWithComboMessagesThenPass()
    {
        Game.Start();
        Game.Level(3);
        RingController[] rings = Game.Rings;
        Assert.Equal(3, rings.Length);
        int left = 0;
        MsgDispatcher.RegisterLogicMsg(new Receiver(), (int)EventMsg.MinScore, p => left++);
        Game.Place(rings[0], Game.Target.position);
        Engine.Run(0.6f);
        // Moving the ring off before it settles must not count as losing a scored ring.
        Game.Place(rings[0], new Vector3(-5, 0));
        Engine.Frame();
        Assert.Equal(0, left);
        Game.Place(rings[0], Game.Target.position);
        Engine.Run(0.6f);
        // The settle time starts again after the ring leaves: 0.6 s plus 0.6 s would be over a
        // second, yet the ring is not in, and it is in only after a further 0.5 s, or 1.1 s
        // unbroken.
        Assert.False(rings[0].IsEnter);
        Engine.Run(0.5f);
        Assert.True(rings[0].IsEnter);
        Assert.Equal("nice", ActiveMessage());
        // Each further ring that settles moves the message on, nice then awesome then beautiful,
        // and the pass page appears only once all three are in.
        Game.Place(rings[1], Game.Target.position);
        Engine.Run(1.1f);
        Assert.Equal("awesome", ActiveMessage());
        Assert.Null(UIManager.Instance.GetUI("GamePassPage"));
        Game.Place(rings[2], Game.Target.position);
        Engine.Run(1.1f);
        Assert.Equal("beautiful", ActiveMessage());
        Assert.True(Game.Find<GamePassPage>("GamePassPage").successPage.activeSelf);
        Game.Place(rings[2], new Vector3(-5, 0));
        Engine.Frame();
        // Taking a settled ring back off sends MinScore exactly once.
        Assert.Equal(1, left);
    }

    [Fact]
    public void PassRaisesAndSavesLevelAndNextStartsItApartFromPegs()
    {
        // Seeds 1 to 5 give different random ring placements, so the spacing check sees several
        // layouts.
        for (int seed = 1; seed <= 5; seed++)
        {
            Game.Start(seed: seed);
            Core.Success();
            Assert.Equal(2, GameConfig.Instance.CurGameLevel);
            Assert.Equal(2, PlayerPrefs.GetInt("CurGameLevel"));
            Game.Click("next_Btn");
            Engine.Run(1);
            Assert.Equal("Level 2", Game.Find<Text>("level").text);
            Assert.Equal(2, Game.Rings.Length);
            AssertApartAndOffThePeg();
            Game.Level(3);
            AssertApartAndOffThePeg();
        }
    }

    /// <summary>
    /// Each ring must be at least 1 unit in x from the peg, and each pair at least 1.8 apart in x
    /// or 0.9 in y; rings at (0,0) and (1.5,1) pass on y, while (0,0) and (1.5,0.5) fail.
    /// </summary>
    static void AssertApartAndOffThePeg()
    {
        Vector3[] pos = Game.Rings.Select(r => r.transform.position).ToArray();
        float peg = GameObject.FindGameObjectsWithTag("ColumAnchor").Single().transform.position.x;
        Assert.All(pos, p => Assert.True(Math.Abs(p.x - peg) >= 1));
        for (int i = 0; i < pos.Length; i++)
            for (int j = 0; j < i; j++)
                Assert.True(Math.Abs(pos[i].x - pos[j].x) >= 1.8f || Math.Abs(pos[i].y - pos[j].y) >= 0.9f);
    }

    [Fact]
    public void DeleteRingThroughAdOrDirectlyAndLastOnePasses()
    {
        Game.Start();
        Game.Level(2);
        // A skipped ad for delete_ring must not remove a ring.
        MsgDispatcher.SendLogicMsg(null, (int)EventMsg.AdsFinish, new UnityAdsHelper.AdsFinishResult { placementId = "delete_ring", ShowResult = ShowResult.Skipped });
        Engine.Frame();
        Assert.Equal(2, Game.Rings.Length);
        Game.Click("delete_ring_btn");
        Assert.Single(Game.Rings);
        // With ads off the button deletes at once; the static flag is put back in finally so later
        // tests still run with ads.
        AppConfig.isHaveAds = false;
        try
        {
            Game.Click("delete_ring_btn");
        }
        finally { AppConfig.isHaveAds = true; }
        Assert.Empty(Game.Rings);
        Assert.NotNull(UIManager.Instance.GetUI("GamePassPage"));
        // Removing the last ring passes level 2, so the level goes on to 3.
        Assert.Equal(3, GameConfig.Instance.CurGameLevel);
    }

    [Fact]
    public void LevelMapShowsStatesAndStartsOnlyUnlockedLevels()
    {
        Game.Start();
        Game.Level(2);
        Game.Click("select_level_btn");
        MapItem[] items = Object.FindObjectsOfType<MapItem>();
        // The test expects FindObjectsOfType to give the map items in level order; at level 2 only
        // level 1 is both unlocked and selectable.
        Assert.Equal(new[] { LevelItemState.Unlock, LevelItemState.Current, LevelItemState.Lock }, items.Select(i => i.m_LevelItemState));
        Assert.Equal(new[] { true, false, false }, items.Select(i => i.select_Btn.interactable));
        // Pressing the current and the locked level must leave the level as it is.
        items[1].select_Btn.onClick.Invoke();
        items[2].select_Btn.onClick.Invoke();
        Assert.Equal(2, GameConfig.Instance.CurGameLevel);
        items[0].select_Btn.onClick.Invoke();
        Engine.Run(1);
        Assert.Equal(1, GameConfig.Instance.CurGameLevel);
        Assert.Null(UIManager.Instance.GetUI("GameLevelMapPage"));
        Assert.Single(Game.Rings);
    }

    [Fact]
    public void BackgroundFadesPerLevelAndFishSwimBackToPool()
    {
        Game.Start();
        var bg = Object.FindObjectsOfType<GameBgImg>().Single();
        Assert.False(bg.level.gameObject.activeSelf);
        Sprite first = bg.bg_Img.sprite;
        Game.Level(2);
        Assert.Equal("Level 2", bg.level.text);
        // The new level's background takes the previous sprite as its underlay, and the main image
        // has finished fading in by the time Level returns.
        Assert.Equal(first, bg.img_di.sprite);
        Assert.Equal(1f, bg.bg_Img.color.a, 3);
        Fish[] fish = bg.environment.GetComponentsInChildren<Fish>(true).Where(f => f.name.EndsWith("(Clone)")).ToArray();
        Assert.NotEmpty(fish);
        Engine.Run(60);
        Assert.Contains(fish, f => !f.gameObject.activeSelf);
        float speed = fish[0].moveSpeed;
        // Calling InitFish again and again must not change a fish's speed.
        for (int i = 0; i < 300; i++) fish[0].InitFish();
        Assert.Equal(speed, fish[0].moveSpeed);
    }

    [Fact]
    public void OneBgmPerLevelAndOneShotClipsCallBack()
    {
        Game.Start();
        // Single also checks that only one level track is loaded besides bgm_bg.
        string Bgm() => AudioManager.Instance.CurrentBGM.Keys.Single(k => k != "bgm_bg");
        Game.Level(2);
        Assert.True(AudioManager.Instance.CurrentBGM[Bgm()].IsPlaying);
        Assert.Single(AudioManager.Instance.AllAudioItem, a => a.AudioName.StartsWith("bgm_") && a.AudioName != "bgm_bg" && a.IsPlaying);
        Input.PressKey(KeyCode.C);
        Engine.Run(0.1f);
        Assert.Contains("Click Played", Game.Logs);
    }

    [Fact]
    public void CurGameLevelRaisesMaxAndWrapsPastTheLast()
    {
        Game.Start();
        GameConfig config = GameConfig.Instance;
        config.CurGameLevel = 3;
        config.CurGameLevel = 2;
        Assert.Equal(3, config.CurMaxLevel);
        config.CurGameLevel = 4;
        // Level 3 is the last, so asking for 4 wraps to 1 while the saved maximum stays at 3.
        Assert.Equal(1, config.CurGameLevel);
        Assert.Equal(3, PlayerPrefs.GetInt("CurMaxLevel"));
    }

    class Receiver : IMsgReceiver { }

    [Fact]
    public void UnregisterRemovesReceiversHandlersAndDestroyedReceiversGetNothing()
    {
        Engine.Reset();
        var a = new Receiver();
        var b = new Receiver();
        var dead = new GameObject("dead").AddComponent<GameCore>();
        int calls = 0;
        MsgDispatcher.RegisterLogicMsg(a, 9001, p => calls += 1);
        MsgDispatcher.RegisterLogicMsg(b, 9001, p => calls += 10);
        MsgDispatcher.RegisterLogicMsg(dead, 9001, p => calls += 100);
        // A new lambda is passed here, so removing a's handler shows that unregistering goes by
        // receiver and message id, not by delegate identity.
        MsgDispatcher.UnRegisterLogicMsg(a, 9001, p => calls += 1);
        Object.Destroy(dead.gameObject);
        // A frame lets the destroy take effect before the message is sent.
        Engine.Frame();
        MsgDispatcher.SendLogicMsg(null, 9001);
        // Only b's handler runs: a's was removed and the destroyed GameCore gets nothing, so the
        // total is 10.
        Assert.Equal(10, calls);
    }

    [Fact]
    public void TimerStopRunsCompletionOnlyWhenAsked()
    {
        Engine.Reset();
        int done = 0;
        float progress = 0;
        // Stop() drops the completion, Stop(true) runs it at once, and the third timer runs to its
        // end, so done is 10 + 100 = 110 and progress ends at 1.
        Timer.AddTimer(0.1f).OnUpdated(p => progress = p).OnCompleted(() => done++).Stop();
        Timer.AddTimer(0.1f).OnCompleted(() => done += 10).Stop(true);
        Timer.AddTimer(0.1f).OnUpdated(p => progress = p).OnCompleted(() => done += 100);
        Engine.Run(0.2f);
        Assert.Equal(110, done);
        Assert.Equal(1f, progress);
    }
}
