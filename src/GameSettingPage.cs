/*
 * Binds the settings controls to static values on AudioManager and AppConfig. On open each control
 * is set from the current value; listeners then write changes back and save them in PlayerPrefs
 * under fixed keys. Dispose strips the listeners from all five controls.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaVio;

public class GameSettingPage : UIPanel
{
    public Slider bgmSetting;
    public Slider audioSetting;
    public Toggle isVibrate;
    public Toggle isGravity;
    public Button backBtn;
    public override void OnOpen(IUIParam param)
    {
        base.OnOpen(param);
        // Values are set before any listener is added, so filling the controls does not fire the
        // save handlers.
        bgmSetting.value = AudioManager.bgmVolum;
        audioSetting.value = AudioManager.audioVolum;
        isVibrate.isOn = AppConfig.isVibrate;
        isGravity.isOn = AppConfig.isGravityInduction;
        bgmSetting.onValueChanged.AddListener(v =>
        { 
            
            AudioManager.bgmVolum = v;
            // A music-volume change is pushed to every BGM currently playing through SetVolum. The
            // effect-volume handler below only updates the static value and PlayerPrefs.
            foreach (var item in MonoSingleton<AudioManager>.Instance.CurrentBGM.Values)
            {
                item.SetVolum();
            }
            
            PlayerPrefs.SetFloat("BgmVolum", v);
        });
        audioSetting.onValueChanged.AddListener(v =>
        {
            AudioManager.audioVolum = v;
            PlayerPrefs.SetFloat("AudioVolum",v);
        });
        isVibrate.onValueChanged.AddListener(v =>
        {
            AppConfig.isVibrate = v;
            int iopen;
            // The toggle is saved as 1 or 0, since PlayerPrefs has no bool type.
            if (v)
                iopen = 1;
            else{
                iopen = 0;
            }
            
            PlayerPrefs.SetInt("isVibrate", iopen);
        });
        
        isGravity.onValueChanged.AddListener(v =>
        {
            AppConfig.isGravityInduction = v;
            int iopen;
            if (v)
                iopen = 1;
            else{
                iopen = 0;
            }
            
            PlayerPrefs.SetInt("isGravityInduction", iopen);
        });
        
        backBtn.onClick.AddListener(()=>Close());
    }

    public override void Dispose()
    {
        base.Dispose();
        // RemoveAllListeners clears every runtime-added listener on these events, not only the
        // ones added in OnOpen.
        bgmSetting.onValueChanged.RemoveAllListeners();
        audioSetting.onValueChanged.RemoveAllListeners();
        isGravity.onValueChanged.RemoveAllListeners();
        isVibrate.onValueChanged.RemoveAllListeners();
        backBtn.onClick.RemoveAllListeners();
    }
}
