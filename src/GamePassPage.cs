/*
 * Shows the end-of-level panel picked by the PassGameUIParam it opens with. A win advances
 * GameConfig's current level, plays a sound, pops in the success page and wires Next. A loss shows
 * the failed page, listens for AdsFinish, and wires Replay and the resurrection ad. Next and a
 * finished ad both reach EnterNext, which sends NextLevel only after a win and then closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using WellaVio;
using ZLMsg;

public class GamePassPage : UIPanel, IMsgReceiver, IMsgSender
{
    public GameObject successPage;

    public GameObject failedPage;

    public Button next_Btn;

    public Button replay_Btn;

    public Button resurrection_Btn;

    public Text scoreText;
    private bool result;

    public override void OnOpen(IUIParam param)
    {
        base.OnOpen(param);
        // Callers must pass a PassGameUIParam, because its result flag decides which page is
        // built.
        var obj = param as PassGameUIParam;
        result = obj.result;
        if (result)
        {
            // The level counter advances here, before Next is pressed, so whoever handles
            // NextLevel reads the already advanced level.
            MonoSingleton<GameConfig>.Instance.CurGameLevel++;
            MonoSingleton<AudioManager>.Instance.PlayCommonAudio("/success.mp3");
            successPage.SetActive(true);
            failedPage.SetActive(false);
            // Scale starts at zero and tweens to 1 over 0.5 s.
            successPage.transform.localScale = Vector3.zero;
            successPage.transform.DOScale(1, 0.5f);
            next_Btn.onClick.AddListener(() => { EnterNext(); });
        }
        else
        {
            successPage.SetActive(false);
            failedPage.SetActive(true);
            MsgDispatcher.RegisterLogicMsg(this,(int)EventMsg.AdsFinish,AdsFinish);
            replay_Btn.onClick.AddListener(() => { MsgDispatcher.SendLogicMsg(this,(int)EventMsg.Replay,null); Close(); });
            resurrection_Btn.onClick.AddListener(() => { MonoSingleton<UnityAdsHelper>.Instance.ReadyCustomAds("resurrection"); });
        }
    }

    private void AdsFinish(IMsgParam obj)
    {
        EnterNext();
    }

    void EnterNext()
    {
        if(result)
        {
            MonoSingleton<LogTool>.Instance.Log($"进入下一关！！");
            MsgDispatcher.SendLogicMsg(this,(int)EventMsg.NextLevel,null);
        
        }
        Close();
    }

    public override void Dispose()
    {
        base.Dispose();
        // Unregisters AdsFinish, which is registered only on the loss path.
        MsgDispatcher.UnRegisterLogicMsg(this,(int)EventMsg.AdsFinish,AdsFinish);
    }
}

public class PassGameUIParam : IUIParam
{
    public bool result { get; set; }
}
