/*
 * Builds a level-selection grid on open: one MapItem clone per level config entry, numbered from
 * 1. Only Unlock items get a click handler, which sends the chosen level as a SelectLevel message
 * and closes the panel.
 */
using UnityEngine;
using WellaVio;
using UnityEngine.UI;
using ZLMsg;

public class GameLevelMapPage : UIPanel,IMsgSender
{
    public Button return_Btn;

    public Transform content;

    public MapItem mapItemObj;

    private MapItem[] items;
    public override void OnOpen(IUIParam param)
    {
        base.OnOpen(param);
        mapNum = MonoSingleton<GameConfig>.Instance.GameLevelConfigData.GameLevelConfig.Count;
       
        items = new MapItem[mapNum];
        for (int i = 0; i < mapNum; i++)
        {
            // The clone is activated explicitly, so the template's own active state does not carry
            // over.
            MapItem item = Instantiate(mapItemObj, content);
            item.gameObject.SetActive(true);
            item.Init(i + 1);
            items[i] = item;
        }

        return_Btn.onClick.AddListener(Return);
        for (int i = 0; i < items.Length; i++)
        {
            MapItem item = items[i];
            if (item.m_LevelItemState == LevelItemState.Unlock)
            {
                // Capturing the loop-local item, not i, gives each listener its own MapItem.
                // Current and Lock items get no listener.
                item.select_Btn.onClick.AddListener(()=> { SelectLevel(item); });
            }
        }
    }

    private void SelectLevel(MapItem _item)
    {
        MsgParamInt param = new MsgParamInt();
        param.SetParam(_item.Level);
        MsgDispatcher.SendLogicMsg(this,(int)EventMsg.SelectLevel,param);
        Close();
    }

    private int mapNum;
    void Return()
    {
        Close();
    }
}
