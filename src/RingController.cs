/*
 * Controls a single ring. Start gives it a random colour and rotation. While GameConfig's gravity
 * flag is on, FixedUpdate pushes it by device tilt or straight down. Trigger callbacks decide
 * whether it sits on a "Target": it counts as entered after one second inside, and leaving resets
 * that. Each change of IsEnter sends SetScore or MinScore with a RingParam naming this ring.
 */
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using UnityEngine;
using WellaVio;
using ZLMsg;



//提供套进目标点的方法
public class RingController : MonoBehaviour, IMsgSender
{
    public Rigidbody m_Rigidbody;
    private List<Color> ringColor = new List<Color> { Color.blue, Color.cyan, Color.red, Color.yellow };

    private bool isEnter;

    /// <summary>
    /// The setter sends a message on every assignment. The trigger code assigns only when the value
    /// flips, so each enter pairs with at most one exit.
    /// </summary>
    public bool IsEnter
    {
        get { return isEnter; }
        private set
        {
            isEnter = value;
            var para = new RingParam
            {
                ringObj = gameObject,
            };
            if (IsEnter)
            {
                if (AppConfig.isVibrate)
                {
                    MMVibrationManager.Haptic(HapticTypes.Success);
                }
                //进入了
                MonoSingleton<AudioManager>.Instance.PlayPreloadAudio("correct", null, 1);
                MsgDispatcher.SendLogicMsg(this, (int)EventMsg.SetScore, para);
            }
            else
            {
                //离开了
                MsgDispatcher.SendLogicMsg(this, (int)EventMsg.MinScore, para);
            }
        }
    }


    private Color m_color;

    void Start()
    {
        m_Rigidbody = transform.GetComponent<Rigidbody>();
        // One random colour goes to every child renderer. Reading .material gives each renderer
        // its own material instance, so other rings keep their colours.
        m_color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        // These are the int overloads with an exclusive max: X falls in 65–149, and Y and Z in
        // -180–179, before conversion to float.
        float rotX = Random.Range(65, 150);
        float rotY = Random.Range(-180, 180);
        float rotZ = Random.Range(-180, 180);
        transform.rotation = Quaternion.Euler(rotX, rotY, rotZ);
        Renderer[] _renderers = GetComponentsInChildren<Renderer>();
        foreach (var item in _renderers)
        {
            item.material.color = m_color;
        }
    }


    [SerializeField]
    private float speed = 0.8f;

    private void FixedUpdate()
    {
        if (m_Rigidbody == null)
            return;
        if (!MonoSingleton<GameConfig>.Instance.IsGravity)
            return;
        // Tilt mode uses accelerometer x and y; otherwise the direction is (0,-1,0). Longer
        // vectors are normalised, so (0.9,-0.9), with sqrMagnitude 1.62, becomes about
        // (0.71,-0.71).
        Vector3 dir = Vector3.zero;
        if (AppConfig.isGravityInduction)
        {
            dir.x = Input.acceleration.x;
            dir.y = Input.acceleration.y;
        }
        else
            dir.y = -1;

        if (dir.sqrMagnitude > 1)
        {
            dir.Normalize();
        }

        // The impulse is scaled by deltaTime and speed. With speed 0.8 and a 0.02 s fixed step, a
        // straight-down push is 0.016 per step.
        dir *= Time.deltaTime;
        m_Rigidbody.AddForce(dir * speed, ForceMode.Impulse);
    }

    /// <summary>
    /// Time accumulated inside a Target trigger, shared by every Target collider the ring touches.
    /// </summary>
    float t = 0;


    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Target" && !IsEnter)
        {
            // OnTriggerStay runs each physics step, so t counts physics time. At 1 s IsEnter
            // becomes true and t resets.
            t += Time.deltaTime;
            if (t >= 1)
            {
                t = 0;
                IsEnter = true;
                Debug.Log($"套进去了！！");
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Target")
        {
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Target")
        {
            // Leaving any Target resets the timer, even if the ring never counted as entered.
            t = 0;
            if (IsEnter)
            {
                Debug.Log($"又出来了！！");
                IsEnter = false;
            }
        }
    }
}

public class RingParam : IMsgParam
{
    public GameObject ringObj;
}
