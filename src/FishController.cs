/*
 * Spawns fish without end. Each run of CreateFish takes a random prefab from allFish and gets an
 * instance from the pool under the key "fish" plus the prefab's index. It starts the fish with
 * InitFish, waits 3 to 10 seconds, then starts itself again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WellaVio;

public class FishController : MonoBehaviour
{

    public List<GameObject> allFish;

    void Start()
    {
        StartCoroutine(CreateFish());
    }

    IEnumerator CreateFish()
    {
        int fish_num = Random.Range(0, allFish.Count);
        GameObject fishPrefab = allFish[fish_num];
        // The key ties pooled instances to their prefab index, so the pool does not reuse one kind
        // of fish for another.
        string path = "fish" + fish_num;
        GameObject fish = MonoSingleton<GameObjectPool>.Instance.CreateObject(path, fishPrefab, transform, fishPrefab.transform.position, fishPrefab.transform.rotation);
        fish.GetComponent<Fish>().InitFish();
        float wait = Random.Range(3f, 10f);
        yield return new WaitForSeconds(wait);
        StartCoroutine(CreateFish());
    }

}
