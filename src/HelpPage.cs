/*
 * Shows the product name and "v" plus the app version, with a back button and a button that closes
 * this panel and opens GuidePage.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaVio;

public class HelpPage : UIPanel
{
    public Text productName;

    public Text version;
    public Button backBtn;
    public Button guideBtn;
    public override void OnOpen(IUIParam param)
    {
        base.OnOpen(param);
        productName.text = Application.productName;
        version.text = $"v{Application.version}";
        backBtn.onClick.AddListener(()=>Close());
        guideBtn.onClick.AddListener(()=>{Close();MonoSingleton<UIManager>.Instance.OpenUI("GuidePage");});
    }
}
