/*
 * Shows a random background sprite with a fade-in. On each START_GAME message it shows the level
 * label and cross-fades to another random background. isinit makes the first message after Start
 * skip that transition, because Start already showed a background.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZLMsg;

public class GameBgImg : MonoBehaviour,IMsgReceiver
{
	public Image img_di;
	public Image bg_Img;
	public Text level;
	public GameObject environment;
	public Sprite[] bgList;

	private bool isinit;

	void Start ()
	{
		MsgDispatcher.RegisterLogicMsg(this, ReceiveLogicMsg.START_GAME, LevelUpdate);
		isinit = true;
		img_di.DOFade(1f, 0.5f);
		ShowBG();
		environment.SetActive(true);
	}

	void LevelUpdate(IMsgParam obj)
	{
		if (!isinit)
		{
			level.gameObject.SetActive(true);
			level.text = "Level " + GameConfig.Instance.CurGameLevel;
			// Copying the current sprite to img_di keeps it visible underneath while bg_Img fades
			// out.
			img_di.sprite = bg_Img.sprite;
			bg_Img.DOFade(0f, 0.5f).OnComplete(() =>
			{
				ShowBG();
			});
		}
		isinit = false;
	}

	void ShowBG()
	{
		int bgIndex = Random.Range(0, bgList.Length);
		Sprite bg = bgList[bgIndex];
		bg_Img.sprite = bg;
		bg_Img.DOFade(1f, 0.5f);
	}

	void Update ()
	{
	}
}
