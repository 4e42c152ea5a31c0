/*
 * Hides and restores bonuses on this machine only, with no network calls. Hiding disables a
 * bonus's collider and renderer, and a five-second coroutine turns both back on.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class BonusManagerLocal : MonoBehaviour
{
   [SerializeField] List<ObtainableBonus> AllBonuses;

  
   private void Start()
   {
      for(int x = 0; x < AllBonuses.Count; x++)
      {
         AllBonuses[x].name = "Bonus" + x.ToString();
      }

     
   }
   /// <summary>
   /// Each call starts its own timer, so two calls for one id re-enable it when the first timer
   /// ends.
   /// </summary>
   public void DeactivateBonus(int BonusId)
   {
      AllBonuses[BonusId].GetComponent<Collider>().enabled = false;
      AllBonuses[BonusId].GetComponent<MeshRenderer>().enabled = false;

      StartCoroutine(BonusCoolDown(BonusId));
   }


   void ActivateBonus(int BonusId)
   {
      AllBonuses[BonusId].GetComponent<Collider>().enabled = true;
      AllBonuses[BonusId].GetComponent<MeshRenderer>().enabled = true;
   }

   IEnumerator BonusCoolDown(int BonusId)
   {
      yield return new WaitForSeconds(5);
      ActivateBonus(BonusId);
   }
   
   
   
}
