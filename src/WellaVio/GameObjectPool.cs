/*
 * Reuses game objects per string key. CreateObject finds or makes the key's list, drops destroyed
 * entries and takes the first inactive object, instantiating the prefab only when none is free.
 * CollectObject only deactivates, so any object in a list that is inactive, however it got so, is
 * handed out again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WellaVio
{
    /// <summary>
    /// Objects are kept per key: CreateObject reuses an inactive one of that key, CollectObject deactivates one
    /// so that it can be reused.
    /// </summary>
    public class GameObjectPool : MonoSingleton<GameObjectPool>
    {
        private Dictionary<string, List<GameObject>> m_Pool = new Dictionary<string, List<GameObject>>();

        public GameObject CreateObject(string key, GameObject prefab, Transform parent, Vector3 position)
        {
            return CreateObject(key, prefab, parent, position, Quaternion.identity);
        }

        public GameObject CreateObject(string key, GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
        {
            if (!m_Pool.TryGetValue(key, out var list))
            {
                list = new List<GameObject>();
                m_Pool[key] = list;
            }
            // The lambda's == null is Unity's check, so destroyed objects leave the list before
            // the search.
            list.RemoveAll(o => o == null);
            GameObject obj = list.Find(o => !o.activeSelf);
            if (obj == null)
            {
                obj = Instantiate(prefab, parent);
                list.Add(obj);
            }
            else
            {
                // A reused object is reparented without keeping its world position; position and
                // rotation are set just below.
                obj.transform.SetParent(parent, false);
            }
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return obj;
        }

        public void CollectObject(GameObject obj)
        {
            obj.SetActive(false);
        }
    }
}
