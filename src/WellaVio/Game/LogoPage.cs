/*
 * Runs the logo screen between startup and play. Opening it logs a line when AppConfig.IsNet is
 * false, starts loading, and wires two buttons that each hide the page and open GameUIPage with
 * value 1 or 2. Outside emulation, a 0.1 second timer drives the slider and then calls Loaded.
 * Loaded either loads Lua and starts it after a further 0.5 seconds, or reads
 * GameLevelConfig.json, dispatches it and opens GameUIPage with value 1. Closing the page only
 * deactivates its GameObject.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WellaVio;
using ZLMsg;
namespace WellaVio.Game
{
    public class LogoPage : UIPanel, IMsgReceiver, IMsgSender
    {
        public Slider loadingSlider;
        public Button gameStart_btn;
        public Button plateGameStart_Btn;

        public override void OnOpen(IUIParam param)
        {
            base.OnOpen(param);
            if (!AppConfig.IsNet) {
                LogTool.Instance.Log("没有网络连接！");
            }
            CheckLoadRes();
            gameStart_btn.onClick.AddListener(() =>
            {
                CloseLogoPage(null);
                var param = new UIParam(){ value = 1};
                UIManager.Instance.OpenUI("GameUIPage", param);
            });
            plateGameStart_Btn.onClick.AddListener(() =>
            {
                CloseLogoPage(null);
                var param = new UIParam() { value = 2 };
                UIManager.Instance.OpenUI("GameUIPage", param);
            });
        }

        private void CheckLoadRes()
        {
            // With IsEmulation true no timer starts, so Loaded never runs and only the buttons
            // leave the page.
            if (AppConfig.IsEmulation == false)
            {
                var timer = Timer.AddTimer(0.1f);
                timer.OnUpdated(UpdateProgress);
                timer.OnCompleted(Loaded);
            }
        }

        private void UpdateResStart(long size)
        {
            //有需要更新的资源
            if (size > 0)
            {
                // Divides size by 1024 twice, so 5242880 logs as 5m.
                LogTool.Instance.Log($"开始更新资源，大小：{size / 1024f / 1024f}m");
            }
            else//没有需要更新的资源
            {
                LogTool.Instance.Log("没有需要更新的资源");
            }
        }

        private void UpdateResEnd()
        {
            Loaded();
        }

        private void UpdateResProgress(float f)
        {
            UpdateProgress(f);
        }

        void Loaded()
        {
            LogTool.Instance.Log("资源加载完成！");
            if (AppConfig.isLua == true)
            {
                //加载Lua资源
                AssetBundlesManager.Instance.LoadLua(() =>
                {
                    var timer = Timer.AddTimer(0.5f);
                    timer.OnCompleted(() =>
                    {
                        // Registered just before Lua starts, so the page stays visible until a
                        // 1001 message closes it.
                        MsgDispatcher.RegisterLogicMsg(this, 1001, CloseLogoPage);
                        //开始启动游戏
                        LuaManager.Instance.StartLua();
                    });
                });
            }
            else
            {
                LoadGameConfig();
            }
        }

        private void LoadGameConfig()
        {
            AssetBundlesManager.Instance.LoadAsset(AppConfig.ResPath + "/Config", AppConfig.ResPath + "/Config/GameLevelConfig.json", (obj) =>
            {
                if (obj != null)
                {
                    var json = (obj as TextAsset).text;
                    // Whatever the file holds becomes the value of a GameLevelConfig key, so it
                    // can decode as GameLevelConfigRoot; for example, [ ... ] turns into
                    // {"GameLevelConfig": [ ... ]}.
                    json = "{\"GameLevelConfig\": " + json + "}";
                    Debug.Log(json);
                    var gameLevelConfig = Extensions.EncodeToObject<GameLevelConfigRoot>(json);
                    // The config is sent out as LOAD_GAME_LEVEL_CONFIG before the game page opens,
                    // so listeners have it before play begins.
                    MsgDispatcher.SendLogicMsg(this, ReceiveLogicMsg.LOAD_GAME_LEVEL_CONFIG, gameLevelConfig);
                    LogTool.Instance.Log("GameLevelConfig 加载成功");
                    StartGame();
                }
                else
                {
                    // On a missing asset the page stays open and nothing else is tried.
                    LogTool.Instance.LogError("GameLevelConfig.json文件未找到！");
                }
            }, true);
        }

        private void StartGame()
        {
            // Follows the same path as the first button.
            CloseLogoPage(null);
            var param = new UIParam() { value = 1 };
            UIManager.Instance.OpenUI("GameUIPage", param);
        }

        void UpdateProgress(float f)
        {
            // Receives each timer update value from CheckLoadRes, or from UpdateResProgress.
            loadingSlider.value = f;
        }

        /// <summary>
        /// Takes an IMsgParam so it can serve as the 1001 handler; the buttons and StartGame pass
        /// null.
        /// </summary>
        void CloseLogoPage(IMsgParam obj)
        {
            gameObject.SetActive(false);
        }
    }
}
