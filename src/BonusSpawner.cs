/*
 * Keeps one randomly chosen bonus prefab at this spawner's position. Start spawns the first one,
 * and each time it is taken or deleted a coroutine spawns a new random one after TimeToWait
 * seconds. Every spawned AdditionalBonus gets a reference back to this spawner so it can report
 * being taken. Non-local spawners also pass their own index to the BonusManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusSpawner : MonoBehaviour
{
    [SerializeField] bool isLocal;
    [SerializeField] List<GameObject> Bonuses = new List<GameObject>();
    [SerializeField] float TimeToWait = 5f;
    AdditionalBonus SpawnedBonus;
    BonusManager bonusManager;
    // Start is called before the first frame update
    void Start()
    {
        bonusManager = FindObjectOfType<BonusManager>();
        SpawnedBonus = Instantiate(Bonuses[Random.Range(0, Bonuses.Count)], transform.position, Quaternion.identity).GetComponent<AdditionalBonus>();
        SpawnedBonus.SetBonusSpawner(this);
    }

    public void SetDelayToSpawnNewBonus()
    {
        StartCoroutine(SpawnBonus());
        SpawnedBonus = null;
        if (!isLocal)
        {
            // The index comes from the object name, e.g. "Spawner3" gives 3; a name that is not a
            // number once "Spawner" is removed makes int.Parse throw.
            bonusManager.DeleteBonusFromSpawner(int.Parse(name.Replace("Spawner", "")));
        }
    }

    public void DeleteBonus()
    {
        // The null check keeps an empty slot from starting a second respawn.
        if (SpawnedBonus != null)
        {
            Destroy(SpawnedBonus.gameObject);
            SpawnedBonus = null;
            StartCoroutine(SpawnBonus());
        }
    }

    IEnumerator SpawnBonus()
    {
        yield return new WaitForSeconds(TimeToWait);
        SpawnedBonus = Instantiate(Bonuses[Random.Range(0, Bonuses.Count)], transform.position, Quaternion.identity).GetComponent<AdditionalBonus>();
        SpawnedBonus.SetBonusSpawner(this);
    }

}
