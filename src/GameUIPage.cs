/*
 * Drives the main game screen. On open it registers for four logic messages, wires its buttons and
 * starts the level. Left and right are forwarded as messages; the other buttons open panels or
 * delete a ring. Every level start goes through InitGame: wait one frame, find the config for
 * GameConfig's current level, load the Game prefab once, then call SetGameArea and StartGame on
 * its GameCore. Later levels reuse the same GameCore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using WellaVio;
using ZLMsg;

public class GameUIPage : UIPanel,IMsgReceiver, IMsgSender
{
    private GameCore gameCore;
    

    public Button left_btn;

    public Button right_Btn;
    
    public GameObject left_hint;
    
    public GameObject right_hint;

    public Button delete_ring_btn;

    public Button select_level_btn;

    public Button setting_btn;
    
    public Button help_btn;
    

    public RectTransform leftAnchor;

    public RectTransform rightAnchor;

    public TMPro.TMP_Text message_text;

    public Image[] niceImg;

    /// <summary>
    /// Level number read from GameConfig in GetCurLevelData and matched against each config's level
    /// field.
    /// </summary>
    private int curLevel = 1;

    /// <summary>
    /// Callback stored by LoadGame. It runs once GameCore is available, either at once or after the
    /// asset load completes.
    /// </summary>
    private Action gameLoaded;

    /// <summary>
    /// Config found for curLevel. It stays unchanged when no entry in the list matches.
    /// </summary>
    private GameLevelConfig curLevelConfig;
    /// <summary>
    /// Holds the delayed fade-out of the last shown image, so a new message can kill it.
    /// </summary>
    private Tweener fadeTweener;
    public override void OnOpen(IUIParam param)
    {
        base.OnOpen(param);
        MsgDispatcher.RegisterLogicMsg(this,(int)EventMsg.NextLevel,NextLevel);
        MsgDispatcher.RegisterLogicMsg(this,(int)EventMsg.Replay,Replay);
        MsgDispatcher.RegisterLogicMsg(this,(int)EventMsg.AdsFinish,AdsFinish);
        MsgDispatcher.RegisterLogicMsg(this,(int)EventMsg.SelectLevel,SelectLevel);
        left_btn.onClick.AddListener(()=>{MsgDispatcher.SendLogicMsg(this,(int)EventMsg.LeftBtn,null);});
        right_Btn.onClick.AddListener(()=>{MsgDispatcher.SendLogicMsg(this,(int)EventMsg.RightBtn,null);});
        delete_ring_btn.onClick.AddListener(DeleteBtn);
        select_level_btn.onClick.AddListener(()=>{OpenSelectLevelPage();});
        setting_btn.onClick.AddListener(()=>{OpenSettingPage();});
        help_btn.onClick.AddListener(OpenHelpPage);
        InitGame();
        MonoSingleton<AudioManager>.Instance.PlayBGM(MonoSingleton<AudioManager>.Instance.CommonAudioPath,$"{MonoSingleton<AudioManager>.Instance.CommonAudioPath}/bgm_bg.wav",true,1);
    }

    private void OpenHelpPage()
    {
        MonoSingleton<UIManager>.Instance.OpenUI("HelpPage");
    }

    private void OpenSettingPage()
    {
        MonoSingleton<UIManager>.Instance.OpenUI("GameSettingPage");
    }

    private void SelectLevel(IMsgParam obj)
    {
        var param = obj as MsgParamInt;
        // The number comes from MapItem.Level, so it is 1-based like the config levels.
        MonoSingleton<GameConfig>.Instance.CurGameLevel = param.param;
        InitGame();
    }

    private void OpenSelectLevelPage()
    {
        MonoSingleton<UIManager>.Instance.OpenUI("GameLevelMapPage");
    }

    private void AdsFinish(IMsgParam obj)
    {
        // Only the "delete_ring" placement with a Finished result removes a ring here; other
        // placements and results are ignored.
        var data = obj as UnityAdsHelper.AdsFinishResult;
        string placeid = data.placementId;
        if (placeid == "delete_ring")
        {
            if (data.ShowResult == ShowResult.Finished)
            {
                gameCore.DeleteOneRing();
            }
        }
    }

    /// <summary>
    /// Does nothing until GameCore has loaded. With ads the removal waits for the AdsFinish
    /// message; without ads a ring is removed at once.
    /// </summary>
    private void DeleteBtn()
    {
        if (gameCore != null)
        {
            if (AppConfig.isHaveAds)
            {
                MonoSingleton<UnityAdsHelper>.Instance.ReadyCustomAds("delete_ring");
            }
            else
            {
                gameCore.DeleteOneRing();
            }
        }
    }

    private void Replay(IMsgParam obj)
    {
        InitGame();
    }

    /// <summary>
    /// NextLevel and Replay both restart through InitGame. After a win GamePassPage has already
    /// raised CurGameLevel, so NextLevel picks up the new level, while Replay reuses the current
    /// one.
    /// </summary>
    private void NextLevel(IMsgParam obj)
    {
        InitGame();
    }

    private void InitGame()
    {
        // Setup runs a frame later through WaitFrame. It then loads GameCore and starts the level,
        // using the world positions of the two anchors as the play area.
        StartCoroutine(WaitFrame(()=>
        {
            GetCurLevelData();
            LoadGame(()=>
            {
                gameCore.SetGameArea(leftAnchor.position,rightAnchor.position);
                //初始化配置
                gameCore.StartGame(curLevelConfig,this);
            });
        }));
    }

    IEnumerator WaitFrame(Action action)
    {
        // Yielding 0 resumes the coroutine on the next frame.
        yield return 0;
        action?.Invoke();
    }

    void GetCurLevelData()
    {
        curLevel = MonoSingleton<GameConfig>.Instance.CurGameLevel;
        MsgDispatcher.SendLogicMsg(this, (int)EventMsg.GetGameConfig, null);

        List<GameLevelConfig> levels = MonoSingleton<GameConfig>.Instance.GameLevelConfigData.GameLevelConfig;
        // The search matches on the level field, not the index, so list order does not matter and
        // the first match wins. For example, CurGameLevel 3 selects the entry whose level is 3.
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].level == curLevel)
            {
                curLevelConfig = levels[i];
                break;
            }
        }
    }

    void LoadGame(Action _loaded)
    {
        gameLoaded = _loaded;
        InstanceGamePre();
    }


    void InstanceGamePre()
    {
        // The prefab is loaded and instantiated only while gameCore is null. If the load yields
        // nothing, the callback is not invoked and the next InitGame tries loading again.
        if (gameCore == null)
        {
            MonoSingleton<AssetBundlesManager>.Instance.LoadAsset($"{AppConfig.ResPath}/Game", $"{AppConfig.ResPath}/Game/Game.prefab", (obj) =>
            {
                if (obj != null)
                {
                    GameObject gameObject = GameObject.Instantiate(obj as GameObject);
          
                    if (gameObject != null)
                    {
                        gameCore = gameObject.GetComponent<GameCore>();
                        gameLoaded?.Invoke();
                    }
                }
            });
        }
        else
        {
            gameLoaded?.Invoke();
        }
    }

    /// <summary>
    /// Kills the previous fade-out so it cannot hide the new image. Every image is hidden, and only
    /// the one whose GameObject name equals _str is shown; a string matching none leaves all
    /// hidden. The match is set to alpha 0, fades to 1 over 0.2 s, then fades to 0 over 0.5 s after
    /// a 2 s delay.
    /// </summary>
    public void ShowMessaage(string _str)
    {
        if (fadeTweener!=null)
        {
            fadeTweener.Kill();
        }

        for (int i = 0; i < niceImg.Length; i++)
        {
            niceImg[i].gameObject.SetActive(false);
            if (niceImg[i].name == _str)
            {
                niceImg[i].DOFade(0, 0);
                
                niceImg[i].gameObject.SetActive(true);
                niceImg[i].DOFade(1, 0.2f);
                fadeTweener=niceImg[i].DOFade(0,0.5f).SetDelay(2);
            }
        }
    }

    /// <summary>
    /// Unregisters the four messages registered in OnOpen.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        MsgDispatcher.UnRegisterLogicMsg(this,(int)EventMsg.NextLevel,NextLevel);
        MsgDispatcher.UnRegisterLogicMsg(this,(int)EventMsg.Replay,Replay);
        MsgDispatcher.UnRegisterLogicMsg(this,(int)EventMsg.AdsFinish,AdsFinish);
        MsgDispatcher.UnRegisterLogicMsg(this,(int)EventMsg.SelectLevel,SelectLevel);
    }
}
