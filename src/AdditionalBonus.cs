/*
 * Links a spawned bonus to its spawner, which DeleteBonus asks for a delayed respawn before
 * destroying this object.
 */
using UnityEngine;

public class AdditionalBonus : MonoBehaviour
{
    BonusSpawner bonusSpawner;

    public void SetBonusSpawner(BonusSpawner BS)
    {
        bonusSpawner = BS;
    }

    public void DeleteBonus()
    {
        bonusSpawner.SetDelayToSpawnNewBonus();
        Destroy(gameObject);
    }
}
