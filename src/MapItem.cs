/*
 * Represents one level tile in the level map. Init stores the 1-based level number, which also
 * updates the label, and derives a state from GameConfig. It then updates the visuals, so SetState
 * must run before SetShow.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaVio;
using ZLMsg;

public class MapItem : MonoBehaviour,IMsgSender
{
    public Button select_Btn;

    public Text level_text;
     
    public LevelItemState m_LevelItemState;

    public GameObject lockObj;
    
    public GameObject curObj;
    
    public GameObject unlockObj;
    
    private int _level;
    /// <summary>
    /// The setter writes the label too, so level_text must be assigned before Init runs.
    /// </summary>
    public int Level
    {
        get
        {
            return _level;
        }

        set
        {
            _level = value;
            level_text.text = _level.ToString();
        }
    }
    public void Init(int _lv)
    {
        Level= _lv;
        SetState();
        SetShow();
    }

    /// <summary>
    /// Lock is checked first, so a level above CurMaxLevel is locked even if it equals
    /// CurGameLevel. Otherwise the current level is Current and the rest are Unlock. For example,
    /// with max 5 and current 3: levels 1–2 and 4–5 are Unlock, 3 is Current, 6 and up are Lock.
    /// </summary>
    void SetState()
    {
        var maxlv = MonoSingleton<GameConfig>.Instance.CurMaxLevel;
        var curlv = MonoSingleton<GameConfig>.Instance.CurGameLevel;
        if (_level > maxlv)
        {
            m_LevelItemState = LevelItemState.Lock;
            return;
        }

        if (_level == curlv)
        {
            m_LevelItemState = LevelItemState.Current;
            return;
        }

        m_LevelItemState = LevelItemState.Unlock;
    }


    void SetShow()
    {
        switch (m_LevelItemState)
        {
            case LevelItemState.Unlock:
                select_Btn.interactable = true;
                lockObj.SetActive(false);
                curObj.SetActive(false);
                level_text.color=Color.white;
                break;
            case LevelItemState.Lock:
                select_Btn.interactable = false;
                lockObj.SetActive(true);
                curObj.SetActive(false);
                // Locked labels are light grey at about half alpha (128/255).
                level_text.color=new Color(200/255f,200/255f,200/255f,128/255f);
                break;
            case LevelItemState.Current:
                // The current level's button is not interactable, so it cannot be reselected from
                // the map.
                select_Btn.interactable = false;
                lockObj.SetActive(false);
                curObj.SetActive(true);
                level_text.color=Color.white;
                break;
        }
    }
}
