using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public partial class CakePartyManager
{
    #region Characters

    /// <summary>
    /// Any client asks for its player's character from the prepare screen. An ID out of range or
    /// a character that another player holds is ignored.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ChangePrepareCharacterServerRpc(int PlayerID, CharacterList Character)
    {
        if (IsServer)
        {
            if (PlayerID < 0 || PlayerID >= PlayersCharacters.Count)
                return;

            int Holder = PlayersCharacters.IndexOf((int)Character);
            if (Holder >= 0 && Holder != PlayerID)
                return;

            // The old character is offered again before the new one is marked taken.
            ChangeCharacterStateClientRpc(PlayersCharacters[PlayerID], true);
            PlayersCharacters[PlayerID] = (int)Character;
            ChangeCharacterStateClientRpc(PlayersCharacters[PlayerID], false);

            UpdateInfoForClients();
        }
    }

    /// <summary>
    /// On every client the player takes the character's chibi and puffed models, its children 0
    /// and 1. Applejack also gets this client's hat.
    /// </summary>
    [ClientRpc]
    private void ChangeCharacterClientRpc(CharacterList Character, NetworkObjectReference PlayerNetworkObjectReference)
    {
        if (IsClient || IsHost)
        {
            if (!PlayerNetworkObjectReference.TryGet(out NetworkObject PlayerNetworkObject))
                return;

            Transform PlayerTransform = PlayerNetworkObject.transform;

            // Both old models are taken first: Destroy waits for the end of the frame, so until
            // then they stay among the player's children, behind the new ones.
            GameObject OldChibi = PlayerTransform.GetChild(0).gameObject;
            GameObject OldPuffed = PlayerTransform.GetChild(1).gameObject;

            GameObject Chibi = ReplaceModel(OldChibi, 0, ChibiPrefabs[(int)Character]);
            GameObject Puffed = ReplaceModel(OldPuffed, 1, PuffedPrefabs[(int)Character]);
            PlayerNetworkObject.GetComponent<PlayerCtrl>().SetCharacterModels(Chibi, Puffed);

            if (Character == CharacterList.Applejack)
            {
                hatOfApplejack = Instantiate(ApplejackHat).GetComponent<HatOfApplejack>();
                hatOfApplejack.SetToPlayerOwner(PlayerTransform);
            }
        }
    }

    /// <summary>
    /// Puts an instance of ModelPrefab at ChildIndex among OldModel's siblings, with the old
    /// model's active state, and destroys the old model. CakePartyManagerLocal swaps its players'
    /// models with it too.
    /// </summary>
    public static GameObject ReplaceModel(GameObject OldModel, int ChildIndex, GameObject ModelPrefab)
    {
        GameObject NewModel = Instantiate(ModelPrefab, OldModel.transform.parent);
        NewModel.transform.SetSiblingIndex(ChildIndex);
        NewModel.SetActive(OldModel.activeSelf);

        Destroy(OldModel);

        return NewModel;
    }

    #endregion
}
