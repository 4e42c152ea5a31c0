/*
 * Hides a taken bonus at once on this peer, relays that state through the server to every client,
 * and shows it again the same way after ten seconds. Spawner deletions take the same
 * server-to-clients path. Bonuses and spawners are addressed by list index, so every peer needs
 * the lists in the same order.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class BonusManager : NetworkBehaviour
{
   [SerializeField] List<ObtainableBonus> AllBonuses;

   [SerializeField] List<BonusSpawner> AllSpawners;

   /// <summary>
   /// Names each object after its index, e.g. the third bonus becomes Bonus2.
   /// </summary>
   private void Start()
   {
      for(int x = 0; x < AllBonuses.Count; x++)
      {
         AllBonuses[x].name = "Bonus" + x.ToString();
      }

      for(int y = 0; y < AllSpawners.Count; y++)
      {
         AllSpawners[y].name = "Spawner" + y.ToString();
      }
   }
   /// <summary>
   /// The local hide gives the caller an immediate change. The cooldown coroutine runs only on this
   /// peer, so this peer also sends the reactivation. An out-of-range id throws here, while the RPC
   /// handlers just drop it.
   /// </summary>
   public void DeactivateBonus(int BonusId)
   {
      AllBonuses[BonusId].GetComponent<Collider>().enabled = false;
      AllBonuses[BonusId].GetComponent<MeshRenderer>().enabled = false;
      
      RequestBonusStateServerRpc(BonusId,false);

      StartCoroutine(BonusCoolDown(BonusId));
   }

   public void DeleteBonusFromSpawner(int SpawnerId)
   {
      RequestToDeleteBonusFromSpawnerServerRpc(SpawnerId);
   }


   /// <summary>
   /// RequireOwnership false lets any client call this. The range check keeps a bad id from being
   /// broadcast.
   /// </summary>
   [ServerRpc(RequireOwnership = false)]
   void RequestToDeleteBonusFromSpawnerServerRpc(int SpawnerId)
   {
      if (SpawnerId < 0 || SpawnerId >= AllSpawners.Count)
      {
         return;
      }
      DeleteBonusFromSpawnerClientRpc(SpawnerId);
   }

   [ClientRpc]
   void DeleteBonusFromSpawnerClientRpc(int SpawnerId)
   {
      if (SpawnerId < 0 || SpawnerId >= AllSpawners.Count)
      {
         return;
      }
      AllSpawners[SpawnerId].DeleteBonus();
   }


   [ServerRpc(RequireOwnership = false)]
   void RequestBonusStateServerRpc(int BonusId, bool State)
   {
      if (BonusId < 0 || BonusId >= AllBonuses.Count)
      {
         return;
      }
      BonusStateClientRpc(BonusId, State);
   }

   /// <summary>
   /// Also runs on the calling client, which has already applied the same state.
   /// </summary>
   [ClientRpc]
   void BonusStateClientRpc(int BonusId, bool State)
   {
      if (BonusId < 0 || BonusId >= AllBonuses.Count)
      {
         return;
      }
      AllBonuses[BonusId].GetComponent<Collider>().enabled = State;
      AllBonuses[BonusId].GetComponent<MeshRenderer>().enabled = State;
   }

   void ActivateBonus(int BonusId)
   {
      AllBonuses[BonusId].GetComponent<Collider>().enabled = true;
      AllBonuses[BonusId].GetComponent<MeshRenderer>().enabled = true;

      RequestBonusStateServerRpc(BonusId,true);
   }

   IEnumerator BonusCoolDown(int BonusId)
   {
      yield return new WaitForSeconds(10);
      ActivateBonus(BonusId);
   }
   
   
   
}
