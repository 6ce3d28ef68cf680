/*
 * Runs one ring round. StartGame resets state, subscribes to the air-click and ring enter/exit
 * messages, turns gravity on, loads the scene prefab named by the level config and plays a random
 * BGM track. Once the scene is instantiated, peg anchors are collected, and one frame later
 * config.ring_num rings are built from spheres at spots that do not overlap. Each air click pushes
 * every ring from the bottom corner on that side and spawns bubbles. Each ring entry updates a
 * combo message and ends the round with Success once all rings are in. SetGameArea must run before
 * any click, because it sets the force and bubble origins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZLMsg;
using WellaVio;
using MoreMountains.NiceVibrations;

public class GameCore : MonoBehaviour, IMsgReceiver, IMsgSender
{
    public Material ringMat;
    public PhysicMaterial ringPhyMat;
    public Transform leftArea;
    public Transform rightArea;
    public Transform upArea;
    public Transform downArea;
    public Transform ringContent;
    public Transform gameScene;

    GameUIPage gameUIPage;

    /// <summary>
    /// Set by SetGameArea to one unit outside the left or right play edge and half a unit above the
    /// bottom of the screen.
    /// </summary>
    Vector2 force_left;
    Vector2 force_right;

    Vector2 bubble_left_pos;
    Vector2 bubble_right_pos;

    List<RingController> ringList;
    List<Vector2> columPosList;

    GameLevelConfig config;

    private Bubble bubble_prefab;

    GameObject curScene;

    private List<string> bgmName = new List<string>()
    {
        "/bgm_1.ogg",
        "/bgm_2.mp3",
        "/bgm_3.mp3"
    };

    string curBgm;

    Timer enterTimer;
    /// <summary>
    /// Counts ring entries until the timer restarted on each entry completes and resets it to 0.
    /// </summary>
    int continuity = 0;

    public void StartGame(GameLevelConfig _config,GameUIPage _gameUIPage)
    {
        config = _config;
        gameUIPage = _gameUIPage;
        ResetGameData();
        MsgDispatcher.RegisterLogicMsg(this, ReceiveLogicMsg.CLICK_LEFT_AIR, (IMsgParam par) =>
        {
            AddForce(true);
        });
        MsgDispatcher.RegisterLogicMsg(this, ReceiveLogicMsg.CLICK_RIGHT_AIR, (IMsgParam par) =>
        {
            AddForce(false);
        });
        MsgDispatcher.RegisterLogicMsg(this, ReceiveLogicMsg.ENTER_RING, RingEnter);
        MsgDispatcher.RegisterLogicMsg(this, ReceiveLogicMsg.EXIT_RING, RingExit);
        // The guide page opens on level 1 until IsGuide has been set.
        if (MonoSingleton<GameConfig>.Instance.CurGameLevel == 1 && !MonoSingleton<GameConfig>.Instance.IsGuide)
            MonoSingleton<UIManager>.Instance.OpenUI("GuidePage");
        LoadConfig();
        MonoSingleton<GameConfig>.Instance.IsGravity = true;
        CreateGameScene();
        PlayBGM();
    }

    void PlayBGM()
    {
        StopBGM();
        
        int index = Random.Range(0, bgmName.Count);
        curBgm = bgmName[index];
        // The clip path is CommonAudioPath followed by the track name, for example CommonAudioPath
        // + "/bgm_2.mp3".
        MonoSingleton<AudioManager>.Instance.PlayBGM(MonoSingleton<AudioManager>.Instance.CommonAudioPath, MonoSingleton<AudioManager>.Instance.CommonAudioPath + curBgm);
    }

    void StopBGM()
    {
        if (!string.IsNullOrEmpty(curBgm))
        {
            Debug.Log(curBgm);
            // Worked example: "/bgm_2.mp3" loses its leading slash and then its extension, leaving
            // "bgm_2" as the name passed to StopAudio.
            curBgm = curBgm.Remove(0, 1);
            curBgm = curBgm.Substring(0, curBgm.LastIndexOf("."));
            MonoSingleton<AudioManager>.Instance.StopAudio(curBgm);
            curBgm = string.Empty;
        }
    }

    void LoadConfig()
    {

    }

    void RingExit(IMsgParam obj)
    {
    }

    void RingEnter(IMsgParam obj)
    {
        // Stopping the previous timer restarts the window on every entry, so the combo only resets
        // after a gap with no entries.
        if (enterTimer != null)
        {
            enterTimer.Stop();
        }
        enterTimer = Timer.AddTimer(20, "", false, true).OnCompleted(() =>
        {
            continuity = 0;
        });
        continuity++;
        // Counts 1 to 5 show rising praise; every count above 5 stays at "perfect".
        switch (continuity)
        {
            case 1:
                gameUIPage.ShowMessaage("nice");
                break;
            case 2:
                gameUIPage.ShowMessaage("awesome");
                break;
            case 3:
                gameUIPage.ShowMessaage("beautiful");
                break;
            case 4:
                gameUIPage.ShowMessaage("great");
                break;
            case 5:
                gameUIPage.ShowMessaage("perfect");
                break;
            default:
                gameUIPage.ShowMessaage("perfect");
                break;
        }
        if (CheckSuccess())
        {
            Success();
        }
    }

    bool CheckSuccess()
    {
        // An empty list counts as success, for example after DeleteOneRing removes the last
        // unentered ring.
        if (ringList.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < ringList.Count; i++)
        {
            if (!ringList[i].IsEnter)
            {
                return false;
            }
        }
        return true;
    }

    public void Success()
    {
        StopBGM();
        // Gravity is switched off once the round is passed, so the rings stop drifting upward.
        MonoSingleton<GameConfig>.Instance.IsGravity = false;
        if (enterTimer != null) enterTimer.Stop();
        MonoSingleton<LogTool>.Instance.Log("过关");
        MsgDispatcher.SendLogicMsg(this, SendLogicMsg.PASS_GAME);
        PassGameUIParam par = new PassGameUIParam()
        {
            result = true
        };
        MonoSingleton<UIManager>.Instance.OpenUI("GamePassPage", par);
    }

    void AddForce(bool isLeft)
    {
        Vector2 force = isLeft ? force_left : force_right;
        MonoSingleton<AudioManager>.Instance.PlayPreloadAudio("water", null, 0.2f);
        MonoSingleton<AudioManager>.Instance.PlayPreloadAudio("btn",null);
        if (AppConfig.isVibrate)
            MMVibrationManager.Haptic(HapticTypes.Selection);
        for (int i = 0; i < ringList.Count; i++)
        {
            // Each ring gets an explosion force of 80 from the click point within a radius of 20.
            // Unity weakens the force with distance and applies none beyond that radius, and the
            // upwards modifier of 6 tilts the push upward. The Vector2 origin is widened to z = 0.
            ringList[i].m_Rigidbody.AddExplosionForce(80f, force, 20f, 6f, ForceMode.Force);
        }
        CreateBubble(isLeft);
    }

    #region 创建游戏

    void CreateGameScene()
    {
        string path = config.colum_name;
        MonoSingleton<AssetBundlesManager>.Instance.LoadAsset(AppConfig.ResPath + "/Game/GameScenes", AppConfig.ResPath + "/Game/GameScenes/" + path + ".prefab", (Object obj) =>
        {
            if (obj != null)
            {
                // The scene is parented under gameScene with an identity local transform so its
                // anchors keep their authored layout.
                curScene = Instantiate(obj as GameObject, gameScene);
                curScene.transform.localPosition = Vector3.zero;
                curScene.transform.localRotation = Quaternion.Euler(Vector3.zero);
                curScene.transform.localScale = Vector3.one;
                GetColumPos();
                // GetColumPos has already filled columPosList, so JudgePos can check against the
                // pegs when the rings are built a frame later.
                StartCoroutine(SceneCreateComplete());
            }
        }, true);
    }

    IEnumerator SceneCreateComplete()
    {
        yield return 0;
        CreateRingList();
    }

    void GetColumPos()
    {
        columPosList = new List<Vector2>();
        // Only active objects tagged ColumAnchor are found; with none the list stays empty.
        // Positions are stored as Vector2, which drops z.
        GameObject[] colums = GameObject.FindGameObjectsWithTag("ColumAnchor");
        if (colums != null)
        {
            for (int i = 0; i < colums.Length; i++)
            {
                Debug.Log("柱子位置：" + colums[i].transform.position);
                columPosList.Add(colums[i].transform.position);
            }
        }
    }

    void CreateRingList()
    {
        ringList = new List<RingController>();
        // allRingPos is reset for each round, so JudgePos compares only against rings placed in
        // this round.
        allRingPos = new List<Vector2>();
        for (int i = 0; i < config.ring_num; i++)
        {
            RingController ring = CreateRing();
            ringList.Add(ring);
        }
    }

    List<Vector2> allRingPos;

    RingController CreateRing()
    {
        GameObject parent = new GameObject("Ring");

        int spheresNum = 30;
        float centerOffset = (float)config.ring_out_radius;
        float radius = (float)config.ring_in_radius;
        float theDepth = centerOffset - radius;
        // Worked example: outer radius 1.5 and inner radius 1 give a depth of 0.5 and a centre
        // offset of 1.25. The spheres therefore sit on a circle midway between the two radii, each
        // scaled to the depth.
        centerOffset -= theDepth / 2;

        //随机位置
        Vector2 randomPos;
        // Level 1 places every ring at (-4, 0) and skips JudgePos.
        if (MonoSingleton<GameConfig>.Instance.CurGameLevel == 1)
        {
            randomPos = new Vector2(-4f,0f);
        }
        else
        {
            // The x range keeps the ring one unit plus its centre offset inside the side walls; y
            // spans -4.5 to 2.
            randomPos = new Vector2(Random.Range(leftArea.position.x + 1f + centerOffset, rightArea.position.x - 1f - centerOffset), Random.Range(-4.5f, 2f));
            // Draws new positions until JudgePos accepts one; there is no cap on attempts.
            while (!JudgePos(randomPos))
            {
                randomPos = new Vector2(Random.Range(leftArea.position.x + 1f + centerOffset, rightArea.position.x - 1f - centerOffset), Random.Range(-4.5f, 2f));
            }
        }
        allRingPos.Add(randomPos);
        parent.transform.position = randomPos;
        parent.transform.SetParent(ringContent);
        // With 30 spheres this is 12 degrees between neighbours.
        float angle = 360.0f / spheresNum;

        for (int i = 0; i < spheresNum; i++)
        {
            GameObject newSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            newSphere.transform.localScale = new Vector3(theDepth, theDepth, theDepth);
            newSphere.transform.SetParent(parent.transform);
            newSphere.SetActive(true);
            // Sine for x and cosine for y start the circle at the top (0, r) and run clockwise in
            // the XY plane.
            float x = (centerOffset) * Mathf.Sin(angle * i * Mathf.PI / 180);
            float z = (centerOffset) * Mathf.Cos(angle * i * Mathf.PI / 180);
            newSphere.transform.localPosition = new Vector3(x, z, 0);
            newSphere.transform.localEulerAngles = new Vector3(0, angle * i, 0);
            newSphere.name = "ring_sphere" + i;
            SphereCollider col = newSphere.GetComponent<SphereCollider>();
            // A radius of 0.55 on the unit sphere mesh, scaled by the depth, makes each collider
            // slightly larger than its visible sphere (0.5 × depth).
            col.radius = 0.55f;
            col.material = ringPhyMat;
            MeshRenderer mesh = newSphere.GetComponent<MeshRenderer>();
            mesh.materials = new Material[] { ringMat };
        }
        BoxCollider boxCol = parent.AddComponent<BoxCollider>();
        // The trigger box covers the inner opening, 2 × the inner radius on each side, and is half
        // the depth thick.
        boxCol.size = new Vector3(radius * 2, radius * 2, theDepth / 2);
        boxCol.isTrigger = true;
        Rigidbody rig = parent.AddComponent<Rigidbody>();
        // Freezing z keeps the ring in the play plane while leaving rotation free.
        rig.constraints = RigidbodyConstraints.FreezePositionZ;
        return parent.AddComponent<RingController>();
    }

    /// <summary>
    /// Rejects spots within one outer diameter in x and half a diameter in y of an earlier ring, or
    /// within 1 unit in x of any peg.
    /// </summary>
    bool JudgePos(Vector2 _pos)
    {
        float diameter = (float)config.ring_out_radius * 2f;
        for (int i = 0; i < allRingPos.Count; i++)
        {
            Vector2 pos = allRingPos[i];
            if (_pos.x > pos.x - diameter && _pos.x < pos.x + diameter && _pos.y > pos.y - diameter / 2 && _pos.y < pos.y + diameter / 2)
            {
                return false;
            }
        }
        for (int j = 0; j < columPosList.Count; j++)
        {
            Vector2 columPos = columPosList[j];
            if (_pos.x > columPos.x - 1 && _pos.x < columPos.x + 1)
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    public void DeleteOneRing()
    {
        if (ringList == null) { return; }
        // Draws random indices until it finds a ring that has not been entered.
        int ran = Random.Range(0, ringList.Count);
        while (ringList[ran].IsEnter)
        {
            ran = Random.Range(0, ringList.Count);
        }
        RingController ring = ringList[ran];
        // The ring is removed from the list before it is destroyed, so CheckSuccess only looks at
        // the rings that remain.
        ringList.Remove(ring);
        Destroy(ring.gameObject);
        if (CheckSuccess())
        {
            Success();
        }
    }

    void CreateBubble(bool isleft)
    {
        // The bubble prefab is loaded on the first click and cached; until the load callback runs,
        // no bubbles appear for that click.
        if (bubble_prefab == null)
        {
            MonoSingleton<AssetBundlesManager>.Instance.LoadAsset(AppConfig.ResPath + "/Game", AppConfig.ResPath + "/Game/Bubble.prefab", (Object obj) =>
              {
                  if (obj != null)
                  {
                      bubble_prefab = (obj as GameObject).GetComponent<Bubble>();
                      StartCoroutine(InstanceBubble(isleft));
                  }
              }, true);
        }
        else
        {
            StartCoroutine(InstanceBubble(isleft));
        }
    }

    IEnumerator InstanceBubble(bool isleft)
    {
        Vector2 bubblePos = isleft ? bubble_left_pos : bubble_right_pos;
        Vector2 forcePos = isleft ? force_left : force_right;
        // Three pooled bubbles spawn 0.05 seconds apart at the bottom corner and are pushed from
        // the same force point the rings use.
        for (int i = 0; i < 3; i++)
        {
            Bubble bubble = MonoSingleton<GameObjectPool>.Instance.CreateObject("bubble", bubble_prefab.gameObject, transform, bubblePos).GetComponent<Bubble>();
            bubble.AddForce(50, forcePos, 3, -0.3f);
            yield return new WaitForSeconds(0.05f);
        }
    }

    #region 设置屏幕

    public void SetGameArea(Vector2 _leftPos, Vector2 _rightPos)
    {
        float left = _leftPos.x;
        Debug.Log(left);
        float right = _rightPos.x;
        Debug.Log(right);
        // Converts the top and bottom edges of the screen, at its centre column, to world y.
        float up = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height)).y;
        float down = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, 0)).y;
        // The side, top and bottom walls sit half a unit outside the play edges.
        leftArea.position = new Vector3(left - 0.5f,leftArea.position.y,0f);
        rightArea.position = new Vector3(right + 0.5f, rightArea.position.y, 0f);
        upArea.position = new Vector3(upArea.position.x, up + 0.5f);
        downArea.position = new Vector3(downArea.position.x, down - 0.5f);
        force_left = new Vector3(left - 1f,down + 0.5f);
        force_right = new Vector3(right + 1f, down + 0.5f);
        bubble_left_pos = new Vector2(left, down + 0.5f);
        bubble_right_pos = new Vector2(right, down + 0.5f);
    }

    #endregion

    #region 重置游戏数据

    public void ResetGameData()
    {
        MsgDispatcher.UnRegisterLogicMsg(this, ReceiveLogicMsg.CLICK_LEFT_AIR, (IMsgParam par) =>
        {
            AddForce(true);
        });
        MsgDispatcher.UnRegisterLogicMsg(this, ReceiveLogicMsg.CLICK_RIGHT_AIR, (IMsgParam par) =>
        {
            AddForce(false);
        });
        MsgDispatcher.UnRegisterLogicMsg(this, ReceiveLogicMsg.ENTER_RING, RingEnter);
        MsgDispatcher.UnRegisterLogicMsg(this, ReceiveLogicMsg.EXIT_RING, RingExit);
        if (ringList != null)
        {
            for (int i = 0; i < ringList.Count; i++)
            {
                Destroy(ringList[i].gameObject);
            }
            // Every ring object is destroyed before the list is emptied; CreateRingList builds a
            // new list for the next round.
            ringList.Clear();
        }
        continuity = 0;
        if (enterTimer != null)
        {
            enterTimer.Stop();
        }
        Destroy(curScene);
    }

    #endregion
}
