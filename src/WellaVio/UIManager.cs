/*
 * Keeps pages as UIPanel components under one root, which Init creates while reading the page
 * table from the Config bundle. OpenUI reuses a page held in m_Panels or instantiates its prefab.
 * CloseUI, also reached through UIPanel.Close, removes the page from the table, calls Dispose and
 * destroys it. A loaded page's object is renamed to its key, so CloseUI can find the entry again
 * by panel.name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZLMsg;

namespace WellaVio
{
    public interface IUIParam
    {
    }

    public class UIParam : IUIParam
    {
        public int value;
    }

    public class UIPanel : MonoBehaviour
    {
        public virtual void OnOpen(IUIParam param)
        {
        }

        public virtual void Dispose()
        {
        }

        public void Close()
        {
            MonoSingleton<UIManager>.Instance.CloseUI(this);
        }
    }

    /// <summary>
    /// Opens pages by name from Config/UIConfig.json (page name to prefab path under ResPath) under one UI root.
    /// Message 1018 tells that the config is loaded.
    /// </summary>
    [StartManager]
    public class UIManager : MonoSingleton<UIManager>, IMsgSender
    {
        private Dictionary<string, string> m_UIConfig = new Dictionary<string, string>();
        private Dictionary<string, UIPanel> m_Panels = new Dictionary<string, UIPanel>();
        private Transform m_UIRoot;

        protected override void Init()
        {
            m_UIRoot = new GameObject("UIRoot").transform;
            MonoSingleton<AssetBundlesManager>.Instance.LoadAsset(AppConfig.ResPath + "/Config", AppConfig.ResPath + "/Config/UIConfig.json", (obj) =>
            {
                // No async flag is passed, so this callback runs inside LoadAsset: the table is
                // ready and 1018 is sent before Init returns.
                m_UIConfig = Extensions.EncodeToObject<Dictionary<string, string>>((obj as TextAsset).text);
                MsgDispatcher.SendLogicMsg(this, 1018);
            });
        }

        /// <summary>
        /// A page that is already open is shown again; either way OnOpen runs with the param.
        /// </summary>
        public void OpenUI(string name, IUIParam param = null, Action<UIPanel> callback = null)
        {
            UIPanel panel = GetUI(name);
            if (panel == null)
            {
                // A name missing from the table throws KeyNotFoundException. The load runs
                // synchronously, so panel is set before OnOpen is called below.
                MonoSingleton<AssetBundlesManager>.Instance.LoadAsset(AppConfig.ResPath + "/UI", AppConfig.ResPath + "/" + m_UIConfig[name], (obj) =>
                {
                    GameObject page = Instantiate(obj as GameObject, m_UIRoot);
                    page.name = name;
                    panel = page.GetComponent<UIPanel>();
                    m_Panels[name] = panel;
                });
            }
            else
            {
                panel.gameObject.SetActive(true);
            }
            panel.OnOpen(param);
            callback?.Invoke(panel);
        }

        public UIPanel GetUI(string name)
        {
            m_Panels.TryGetValue(name, out var panel);
            // panel != null uses Unity's check, so a page destroyed elsewhere reads as null and is
            // loaded again.
            return panel != null ? panel : null;
        }

        public void CloseUI(UIPanel panel)
        {
            m_Panels.Remove(panel.name);
            panel.Dispose();
            Destroy(panel.gameObject);
        }
    }
}
