/*
 * Singleton that holds player settings and level progress. Init loads them from PlayerPrefs, and
 * the property setters write them back. Init also reads the audio, vibration and gravity-induction
 * settings into AudioManager and AppConfig, defaulting to full volume and on. It subscribes to
 * LOAD_GAME_LEVEL_CONFIG to receive the level table. The CurGameLevel setter compares against that
 * table's count, so the table must arrive before the level is set.
 */
using UnityEngine;
using ZLMsg;
using WellaVio;

[StartManager]
public class GameConfig : MonoSingleton<GameConfig>, IMsgSender, IMsgReceiver
{
    private bool isGravity;
    public bool IsGravity
    {
        get { return isGravity; }
        set
        {
            isGravity = value;
            if (isGravity)
            {
                // Gravity is a small upward pull of 0.1, so bodies drift slowly upward while it is
                // on; turning it off sets zero gravity.
                Physics.gravity = new Vector3(0f, 0.1f, 0f);
            }
            else
            {
                Physics.gravity = Vector3.zero;
            }
        }
    }

    private bool isGuide;
    public bool IsGuide
    {
        get { return isGuide; }
        set
        {
            isGuide = value;
            // Only true is saved, so setting false changes the field but leaves the stored value
            // as it was.
            if (isGuide)
            {
                PlayerPrefs.SetInt(IS_GUIDE, 1);
            }
        }
    }

    private int m_CurGameLevel;
    public int CurGameLevel
    {
        get { return m_CurGameLevel; }
        set
        {
            m_CurGameLevel = value;
            // Worked example: with 10 levels, setting 11 records 10 as the max and wraps the
            // current level to 1. Setting 5 while the max is 3 raises the max to 5. The current
            // level is saved in every case.
            if(m_CurGameLevel > gameLevelConfigRoot.GameLevelConfig.Count)
            {
                CurMaxLevel = gameLevelConfigRoot.GameLevelConfig.Count;
                m_CurGameLevel = 1;
            }
            else if (m_CurGameLevel >= m_CurMaxLevel)
            {
                CurMaxLevel = m_CurGameLevel;
            }
            PlayerPrefs.SetInt(CUR_GAME_LEVEL, m_CurGameLevel);
        }
    }

    private int m_CurMaxLevel;
    public int CurMaxLevel
    {
        get { return m_CurMaxLevel; }
        set
        {
            m_CurMaxLevel = value;
            PlayerPrefs.SetInt(CUR_MAX_LEVEL, m_CurMaxLevel);
        }
    }

    private GameLevelConfigRoot gameLevelConfigRoot;
    public GameLevelConfigRoot GameLevelConfigData
    {
        get { return gameLevelConfigRoot; }
    }

    public const string IS_GUIDE = "IsGuide";
    public const string CUR_GAME_LEVEL = "CurGameLevel";
    public const string CUR_MAX_LEVEL = "CurMaxLevel";

    public const string BGM_VOLUM = "BgmVolum";
    public const string AUDIO_VOLUM = "AudioVolum";
    public const string VIBRATE = "isVibrate";
    public const string GRAVITY_INDUCTION = "isGravityInduction";

    protected override void Init()
    {
        base.Init();
        GetSetting();
        MsgDispatcher.RegisterLogicMsg(this, ReceiveLogicMsg.LOAD_GAME_LEVEL_CONFIG, GetGameLevelConfig);
        if (PlayerPrefs.HasKey(CUR_GAME_LEVEL))
        {
            // Init writes the backing fields directly, so loading neither saves again nor reads
            // the level table, which may not be loaded yet.
            m_CurGameLevel = PlayerPrefs.GetInt(CUR_GAME_LEVEL);
        }
        else {
            m_CurGameLevel = 1;
        }
        if (PlayerPrefs.HasKey(CUR_MAX_LEVEL))
        {
            m_CurMaxLevel = PlayerPrefs.GetInt(CUR_MAX_LEVEL);
        }
        else
        {
            m_CurMaxLevel = 1;
        }
        if (PlayerPrefs.HasKey(IS_GUIDE))
        {
            isGuide = PlayerPrefs.GetInt(IS_GUIDE) == 1;
        }
        else
        {
            isGuide = false;
        }
    }

    void GetSetting()
    {
        if(PlayerPrefs.HasKey(BGM_VOLUM))
		{
            AudioManager.bgmVolum = PlayerPrefs.GetFloat(BGM_VOLUM);
		}
		else
		{
            AudioManager.bgmVolum = 1;
        }
        if (PlayerPrefs.HasKey(AUDIO_VOLUM))
        {
            AudioManager.audioVolum = PlayerPrefs.GetFloat(AUDIO_VOLUM);
        }
        else
        {
            AudioManager.audioVolum = 1;
        }
        if (PlayerPrefs.HasKey(VIBRATE))
        {
            AppConfig.isVibrate = PlayerPrefs.GetInt(VIBRATE) == 1;
        }
        else
        {
            AppConfig.isVibrate = true;
        }
        if (PlayerPrefs.HasKey(GRAVITY_INDUCTION))
        {
            AppConfig.isGravityInduction = PlayerPrefs.GetInt(GRAVITY_INDUCTION) == 1;
        }
        else
        {
            AppConfig.isGravityInduction =true;
        }
    }

    void GetGameLevelConfig(IMsgParam obj)
    {
        // The as cast leaves the table null if the parameter is of another type.
        gameLevelConfigRoot = obj as GameLevelConfigRoot;
    }
}
