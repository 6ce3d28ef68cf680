/*
 * Runs a tutorial overlay on top of GameUIPage. It hooks that page's left and right buttons and
 * uses HollowOutMask to highlight them in turn. It then shows a gravity hint and a target hint.
 * The end button sets GameConfig.IsGuide and closes. Steps advance only through clicks, in order:
 * left button, right button, nextBtn, endGuideBtn.
 */
using UnityEngine;
using UnityEngine.UI;
using WellaVio;
using ZLMsg;

public class GuidePage : UIPanel, IMsgReceiver
{
    public HollowOutMask guideMask;
    public GameObject left_guide;
    public GameObject right_guide;
    public GameObject gravityGuide;
    public GameObject targetGuide;
    public Button nextBtn;
    public Button endGuideBtn;

    private GameUIPage gameUI;
    private Vector3[] waypoints = new Vector3[]
    {
        new Vector3(-338, 25, 0),  
        new Vector3(-242, -156, 0),  
        new Vector3(-126, -251, 0),  
        new Vector3(-18, -191, 0),  
        new Vector3(0, 100, 0),  
        
    };

    public override void OnOpen(IUIParam param)
    {
        base.OnOpen(param);
        left_guide.SetActive(false);
        right_guide.SetActive(false);
        gravityGuide.SetActive(false);
        targetGuide.SetActive(false);
        // If GetUI returns no GameUIPage, the button hooks and the first highlight are skipped;
        // only nextBtn and endGuideBtn stay wired.
        gameUI = MonoSingleton<UIManager>.Instance.GetUI("GameUIPage") as GameUIPage;
        if (gameUI != null)
        {
            // These listeners sit alongside GameUIPage's own. Pressing left still sends LeftBtn to
            // the game while also advancing the guide.
            gameUI.left_btn.onClick.AddListener(LeftBtn);
            gameUI.right_Btn.onClick.AddListener(RightBtn);
            SetGuideMask(gameUI.left_btn.transform);
            left_guide.SetActive(true);
        }

        nextBtn.onClick.AddListener(OpenTargetGuide);
        endGuideBtn.onClick.AddListener(CloseGuideMask);
    }

    private void LeftBtn()
    {
        left_guide.SetActive(false);
        right_guide.SetActive(true);
        SetGuideMask(gameUI.right_Btn.transform);
    }

    private void RightBtn()
    {
        guideMask.SetTarget(null);
        right_guide.SetActive(false);
        gravityGuide.SetActive(true);
    }

    private void OpenTargetGuide()
    {
        gravityGuide.SetActive(false);
        targetGuide.SetActive(true);
    }
    
    private void CloseGuideMask()
    {
        // Sets GameConfig's IsGuide flag before hiding the mask and closing.
        MonoSingleton<GameConfig>.Instance.IsGuide = true;
        guideMask.gameObject.SetActive(false);
        Close();
    }

    private void SetGuideMask(Transform _guideRect)
    {
        // The highlight needs a RectTransform. Without one, an error is logged and the mask is
        // made active but keeps its previous target.
        var target = _guideRect.GetComponent<RectTransform>();
        guideMask.gameObject.SetActive(true);
        if (target != null)
        {
            guideMask.SetTarget(target);
        }
        else
        {
            Debug.LogError("指引物体错误");
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Removes only the two listeners this page added, leaving GameUIPage's own button handlers
        // in place.
        if (gameUI != null)
        {
            gameUI.left_btn.onClick.RemoveListener(LeftBtn);
            gameUI.right_Btn.onClick.RemoveListener(RightBtn);
             
        }
            
    }
}
