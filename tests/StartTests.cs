/*
 * Checks that a fresh start loads three level configs and fills and hides the logo page. It also
 * checks that the game and guide pages open, one anchor and one ring spawn, and background music
 * plays.
 */
using UnityEngine;
using WellaVio;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensGamePageAndLevelOne()
    {
        Game.Start();
        Assert.Equal(3, GameConfig.Instance.GameLevelConfigData.GameLevelConfig.Count);
        var logo = (WellaVio.Game.LogoPage)UIManager.Instance.GetUI("LogoPage");
        Assert.Equal(1f, logo.loadingSlider.value);
        Assert.False(logo.gameObject.activeSelf);
        Assert.NotNull(UIManager.Instance.GetUI("GameUIPage"));
        Assert.NotNull(UIManager.Instance.GetUI("GuidePage"));
        Assert.Single(GameObject.FindGameObjectsWithTag("ColumAnchor"));
        var ring = Assert.Single(Game.Rings);
        // The single ring must start within 0.01 of x = -4 and between 0 and 0.5 on y.
        Assert.InRange(ring.transform.position.x, -4.01f, -3.99f);
        Assert.InRange(ring.transform.position.y, 0f, 0.5f);
        Assert.Contains("bgm_bg", AudioManager.Instance.CurrentBGM.Keys);
    }
}
