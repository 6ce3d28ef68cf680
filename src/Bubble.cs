using System.Collections;
using UnityEngine;
using WellaVio;

/// <summary>
/// A pooled bubble: pushed once by an explosion force, then back to the "bubble" pool after its life time.
/// </summary>
public class Bubble : MonoBehaviour
{
    public float lifeTime = 2f;

    private Rigidbody m_Rigidbody;

    void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    public void AddForce(float _force, Vector3 _position, float _radius, float _upwardsModifier)
    {
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.AddExplosionForce(_force, _position, _radius, _upwardsModifier);
        StartCoroutine(Collect());
    }

    IEnumerator Collect()
    {
        yield return new WaitForSeconds(lifeTime);
        MonoSingleton<GameObjectPool>.Instance.CollectObject(gameObject);
    }
}
