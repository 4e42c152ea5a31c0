using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's obstacle placer. PlayerCtrl and PlayerCtrlLocal call SpawnObstacle when a pillow,
/// sneezing powder, soap, turret, portal or parasprite bonus is used.
/// </summary>
public class ObstacleManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by the Bonus enums' values, which are the obstacle IDs the callers pass: 2 pillow,
    /// 3 sneeze cloud, 4 soap road, 5 turret, 6 portal, 7 parasprite cloud. Slots 0 (CupcakePan)
    /// and 1 (Carrot) are thrown, not placed, and stay empty.
    /// </summary>
    [SerializeField] private List<GameObject> Obstacles = new List<GameObject>();

    /// <summary>
    /// Places the obstacle at Position, turned YAxis degrees about the vertical. The soap road
    /// follows PlayerTransform when one is given; the turret spares its owner PlayerID.
    /// </summary>
    public void SpawnObstacle(int ObstacleID, Vector3 Position, float YAxis, int PlayerID, Transform PlayerTransform)
    {
        GameObject Obstacle = Instantiate(Obstacles[ObstacleID], Position, Quaternion.Euler(0, YAxis, 0));

        if (PlayerTransform != null && Obstacle.TryGetComponent(out SoapRoadBehaviour SoapRoad))
        {
            SoapRoad.SetPlayerTransform(PlayerTransform);
        }

        if (Obstacle.TryGetComponent(out Turret turret))
        {
            turret.SetPlayerOwner(PlayerID);
        }
    }
}
