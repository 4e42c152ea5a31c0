/*
 * Coordinates a networked party round with Unity Netcode. Once the scene has loaded, it spawns a
 * player object for each client. It keeps parallel per-player lists of points, names, characters
 * and ready flags, all indexed by player ID. When every player is ready it starts a round and runs
 * a countdown, then broadcasts each player's result. Clients rebuild their own copies of points,
 * characters and names from clear-then-append RPCs, so indices match the server's. Cupcake and hat
 * actions go from a ServerRpc to a ClientRpc, so every peer applies the same effect locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Collections;
using Unity.Netcode;

public partial class CakePartyManager : NetworkBehaviour
{
    /// <summary>
    /// Prefab that ThrowCupcakeClientRpc instantiates separately on every peer; no networked object
    /// is spawned.
    /// </summary>
    [SerializeField]
    private GameObject Cupcake;

    [SerializeField]
    private List<GameObject> ChibiPrefabs;
    [SerializeField]
    private List<GameObject> PuffedPrefabs;

    [SerializeField]
    private GameObject ApplejackHat;
    /// <summary>
    /// Spawned once per client as that client's player object, either when the first scene load
    /// completes or when a client connects after it.
    /// </summary>
    [SerializeField]
    private GameObject PlayerPrefab;

    /// <summary>
    /// Player characters are stored as the int values 0 to 5 of this enum. The ID 6, one past the
    /// last character, marks a spectator elsewhere in the class.
    /// </summary>
    public enum CharacterList
    {
        Pinkie,
        Twilight,
        Fluttershy,
        Applejack,
        Rarity,
        Rainbow
    }

    /// <summary>
    /// Filled in child order from the "SpawnPoints" object, then reshuffled in place at each round
    /// start.
    /// </summary>
    private List<Vector3> SpawnPoints = new List<Vector3>();

    /// <summary>
    /// Players who registered while a round was running; ResetGameSession re-registers them and
    /// empties the list.
    /// </summary>
    private List<NetworkObject> UnregistPlayers = new List<NetworkObject>();
    /// <summary>
    /// The index in this list is the player ID. The four lists below must be added to and removed
    /// from at the same index, or IDs point at another player's data.
    /// </summary>
    private List<NetworkObject> PlayersInGame = new List<NetworkObject>();

    private List<int> PlayersPoints = new List<int>();
    private List<string> PlayersNames = new List<string>();
    private List<int> PlayersCharacters = new List<int>();
    private List<bool> PlayersReady = new List<bool>();

    private HatOfApplejack hatOfApplejack;

    private UICtrl PlayerUI;
    private PlayerCtrl PlayerOwner;

    /// <summary>
    /// Seconds remaining in the round; TimeLeftCounter decrements it.
    /// </summary>
    private int TimeLeft;

    /// <summary>
    /// While true, RegistNewPlayer turns newcomers into spectators. StartGameSession sets it,
    /// before BeginTheGame runs the countdown.
    /// </summary>
    private bool isGameStart;
    /// <summary>
    /// Ensures the load-completed handler spawns players only once; after that, new connections
    /// spawn their own player.
    /// </summary>
    private bool wasLoaded;

    /// <summary>
    /// An instance field initializer cannot reference this, so the manager is looked up with
    /// FindObjectOfType. Losing the owner or the local client shuts networking down and returns to
    /// StartMenu.
    /// </summary>
    private System.Action<ulong> ClientDissconnectBehaviour = (client) =>
    {
        CakePartyManager Manager = FindObjectOfType<CakePartyManager>();

        if (client == Manager.OwnerClientId || client == Manager.NetworkManager.LocalClientId)
        {
            NetworkManager.Singleton.Shutdown();
            
            Destroy(FindObjectOfType<NetworkManager>().gameObject);
            SceneManager.LoadScene("StartMenu");
        }

        // RegistNewPlayer rejects a second entry for the same owner, so at most one index matches
        // and the skipped element after a removal is never a match.
        if (NetworkManager.Singleton.ConnectedClients.ContainsKey(client))
        {
            for (int i = 0; i < Manager.PlayersInGame.Count; i++)
            {
                if (Manager.PlayersInGame[i].OwnerClientId == client)
                {
                    Manager.DeletePlayer(i);
                }
            }
            // A spectator who leaves is not brought back by the next reset.
            Manager.UnregistPlayers.RemoveAll(player => player.OwnerClientId == client);
        }
    };

    //Start game section
    #region Start game session
    public override void OnNetworkSpawn()
    {
        PlayerUI = FindObjectOfType<UICtrl>();
        PlayerUI.SetCakePartyManager(this);


        // Registered on every peer, so each one reacts to disconnects itself.
        NetworkManager.Singleton.OnClientDisconnectCallback += (client) => { ClientDissconnectBehaviour.Invoke(client); };


        // Needs a scene object named exactly "SpawnPoints"; its children's world positions become
        // the spawn list.
        Transform SpawnPointsObjects = GameObject.Find("SpawnPoints").transform;
        for (int i = 0; i < SpawnPointsObjects.childCount; i++)
        {
            SpawnPoints.Add(SpawnPointsObjects.GetChild(i).position);
        }

        // Only the server spawns player objects, so only it listens for load completion and new
        // connections.
        if (IsServer)
        {
            NetworkManager.Singleton.SceneManager.OnLoadEventCompleted += SceneManager_OnLoadEventCompleted;

            NetworkManager.Singleton.OnClientConnectedCallback += Singleton_OnClientConnectedCallback;
        }
    }

    private void Singleton_OnClientConnectedCallback(ulong clientId)
    {
        if (wasLoaded == true)
        {
            GameObject PlayerSpawn = Instantiate(PlayerPrefab);
            // The second argument is destroyWithScene, so the player object is removed if its
            // scene unloads.
            PlayerSpawn.GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId, true);
        }
    }

    private void SceneManager_OnLoadEventCompleted(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut)
    {
        if (wasLoaded == true)
            return;

        // Uses every connected client rather than clientsCompleted, so clients that timed out
        // still get a player.
        foreach (ulong client in NetworkManager.Singleton.ConnectedClientsIds)
        {
            GameObject PlayerSpawn = Instantiate(PlayerPrefab);
            PlayerSpawn.GetComponent<NetworkObject>().SpawnAsPlayerObject(client, true);
        }

        wasLoaded = true;
    }

    public void DisconnectAtAll()
    {
        NetworkManager.Singleton.Shutdown();
        Destroy(NetworkManager.Singleton.gameObject);
    }

    public void SetPlayerOwner(PlayerCtrl playerCtrl)
    {
        PlayerOwner = playerCtrl;
    }

    /// <summary>
    /// Runs on the server once every player is ready. It refreshes client data, hides the
    /// preparation screen, shuffles spawn points and positions and dresses each player.
    /// </summary>
    private void StartGameSession()
    {
        UpdateInfoForClients();

        ResetPlayersPointsListClientRpc();
        UpdatePointsDataClientRpc();

        ShowHidePrepareScreenClientRpc(false);

        PlayersInGame[0].transform.position = SpawnPoints[0];

        // Fisher-Yates shuffle. The int Random.Range excludes its maximum, so j is in 0..i. With 4
        // points, i=3 picks from 0..3, then i=2 from 0..2, then i=1 from 0..1.
        for (int i = SpawnPoints.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);

            Vector3 tmpPoint = SpawnPoints[j];
            SpawnPoints[j] = SpawnPoints[i];
            SpawnPoints[i] = tmpPoint;
        }

        // Player i takes SpawnPoints[i], so there must be at least as many spawn points as
        // players.
        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersInGame[i].GetComponent<PlayerCtrl>().SetPlayerPositionClientRpc(SpawnPoints[i], SpecificClient(PlayersInGame[i]));
            ChangeCharacterClientRpc((CharacterList)PlayersCharacters[i], PlayersInGame[i]);
        }

        isGameStart = true;
    }

    /// <summary>
    /// Reads the round length from the host UI. The coroutine is started by name so
    /// StopCoroutine("TimeLeftCounter") in ResetGameSession can stop it.
    /// </summary>
    public void BeginTheGame()
    {
        if (IsServer)
        {
            TimeLeft = PlayerUI.GetTimeToPlay();
            SetTimeToPlayClientRpc(TimeLeft);

            StartCoroutine("TimeLeftCounter");
            ActivatePlayerClientRpc();
            isGameStart = true;
        }
    }

    /// <summary>
    /// Every player whose score equals the highest is marked a winner, so ties give several
    /// winners. For points [3,5,5], the last two win; if all scores are 0, everyone wins.
    /// </summary>
    private void EndGameSession()
    {
        int WinPoints = 0;

        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            if (PlayersPoints[i] > WinPoints)
            {
                WinPoints = PlayersPoints[i];
            }
        }

        // One RPC per player, so each client receives every player's row in server order.
        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            if (PlayersPoints[i] == WinPoints)
            {
                EndGameClientRpc(PlayersCharacters[i], PlayersNames[i], PlayersPoints[i], true);
            }
            else
            {
                EndGameClientRpc(PlayersCharacters[i], PlayersNames[i], PlayersPoints[i]);
            }
        }
    }

    /// <summary>
    /// Returns all peers to the preparation screen. Ready flags and points are zeroed, obstacles
    /// and the hat are removed, and mid-round spectators are brought back as players.
    /// </summary>
    public void ResetGameSession(bool endGame = false)
    {
        if(endGame)
        {
            StopCoroutine("TimeLeftCounter");
            TimeLeft = 0;
        }

        ShowHidePrepareScreenClientRpc(true);

        // Checked on the server because the RPC destroys the hat without a null test.
        if (hatOfApplejack != null)
        {
            DeleteHatOfApplejackClientRpc();
        }

        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersReady[i] = false;
            PlayerUI.PlayerReady(i, false);

            PlayersPoints[i] = 0;
        }

        UpdateInfoForClients();

        RemoveObstaclesClientRpc();

        // Cleared before re-registering, because RegistNewPlayer makes any registration a
        // spectator while this is true.
        isGameStart = false;

        foreach (NetworkObject player in UnregistPlayers)
        {
            player.GetComponent<PlayerCtrl>().ReRegist();
        }

        UnregistPlayers.Clear();
    }

    #endregion
    //End game section

    public int RegistNewPlayer(NetworkObject PlayerNetworkObject, string PlayerName)
    {
        foreach (NetworkObject networkObject in PlayersInGame)
        {
            if (networkObject.OwnerClientId == PlayerNetworkObject.OwnerClientId)
            {
                Debug.Log("Duplicate");
                return -1;
            }
        }

        if (isGameStart)
        {
            HideUIClientRpc(SpecificClient(PlayerNetworkObject));
            UnregistPlayers.Add(PlayerNetworkObject);

            return 6; // if game was started, till his end, new players are considerate as spectators
        }

        PlayersInGame.Add(PlayerNetworkObject);
        int currentPlayerID = PlayersInGame.Count - 1;

        PlayersPoints.Add(0);
        PlayersNames.Add(PlayerName);
        PlayersCharacters.Add(FirstFreeCharacter());

        // The new client's character picker is cleared, then every taken character is re-sent to
        // all peers with state false.
        ClearCharacterStatesForClientClientRpc(SpecificClient(PlayerNetworkObject));
        for (int i = 0; i < PlayersCharacters.Count; i++)
        {
            ChangeCharacterStateClientRpc(PlayersCharacters[i], false);
        }
        ChangeCharacterStateClientRpc(PlayersCharacters[currentPlayerID], false);
        SetChosenCharacterClientRpc(PlayersCharacters[currentPlayerID], SpecificClient(PlayerNetworkObject));

        UpdateInfoForClients();

        PlayersReady.Add(false);

        PlayerUI.SetPlayerDescription(currentPlayerID, currentPlayerID, PlayersNames[currentPlayerID], true);
        PlayerUI.ActiveTimeToPlaySlider();
        PlayerUI.ActiveResetButton();

        return currentPlayerID;
    }

    /// <summary>
    /// Returns the smallest character ID not already taken. Setting i to -1 restarts the scan after
    /// each collision. For [0,2,1]: 0 collides and becomes 1, then 1 becomes 2, then 2 becomes 3,
    /// and 3 is returned.
    /// </summary>
    private int FirstFreeCharacter()
    {
        int FreeCharacter = 0;

        for (int i = 0; i < PlayersCharacters.Count; i++)
        {
            if (FreeCharacter == PlayersCharacters[i])
            {
                FreeCharacter++;
                i = -1;
            }
        }

        return FreeCharacter;
    }

    #region Game Session Ctrls

    /// <summary>
    /// Clients clear their lists and then receive one append per player in index order, so their
    /// indices match the server's.
    /// </summary>
    public void UpdateInfoForClients()
    {
        ClearPlayersInfoClientRpc();

        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            UpdatePlayersInfoClientRpc(PlayersPoints[i], PlayersCharacters[i], PlayersNames[i]);
        }

        UpdatePointsDataClientRpc();
    }

    /// <summary>
    /// Rebuilds the local score panel from this peer's own lists.
    /// </summary>
    void UpdatePointsData()
    {
        PlayerUI.ResetPlayersPointsList(PlayersPoints.Count);

        for (int i = 0; i < PlayersPoints.Count; i++)
        {
            PlayerUI.SetPlayerPoints(i, PlayersCharacters[i], PlayersPoints[i]);
        }
    }

    #endregion

    #region Client and Server Rpc functions

    /// <summary>
    /// Runs on every peer; each one destroys its local objects tagged "Obstacle".
    /// </summary>
    [ClientRpc]
    private void RemoveObstaclesClientRpc()
    {
        if (IsClient || IsHost)
        {
            foreach (GameObject Go in GameObject.FindGameObjectsWithTag("Obstacle"))
            {
                Destroy(Go);
            }
        }
    }

    /// <summary>
    /// Called once per player, so each call adds one result row on every client.
    /// </summary>
    [ClientRpc]
    private void EndGameClientRpc(int CharacterID, string Name, int Points, bool Win = false)
    {
        if (IsClient || IsHost)
        {
            PlayerUI.ShowHideEndScreen(true);
            PlayerUI.SetPlayersEndData(CharacterID, Name, Points, Win);

            if (PlayerOwner != null)
            {
                PlayerOwner.ActivatePlayer(true);
            }
        }
    }

    private void UpdateTimeLeft(int TimeLeftValue)
    {
        UpdateTimeLeftClientRpc(TimeLeftValue);
    }
    [ClientRpc]
    private void UpdateTimeLeftClientRpc(int TimeLeftValue)
    {
        if (IsClient || IsHost)
        {
            PlayerUI.SetTimeLeft(TimeLeftValue);
        }
    }

    [ClientRpc]
    private void DeleteHatOfApplejackClientRpc()
    {
        if (IsClient || IsHost)
        {
            Destroy(hatOfApplejack.gameObject);
        }
    }

    [ClientRpc]
    private void UpdatePointsDataClientRpc()
    {
        if (IsClient || IsHost)
        {
            UpdatePointsData();
        }
    }

    /// <summary>
    /// RequireOwnership is false, so any client can mark an ID ready. Out-of-range IDs are ignored,
    /// and the round starts only when no flag is false.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void PlayerReadyServerRpc(int ID)
    {
        if (IsServer)
        {
            if (ID < 0 || ID >= PlayersReady.Count)
                return;

            PlayersReady[ID] = true;
            PlayerUI.PlayerReady(ID, true);

            foreach (bool ready in PlayersReady)
            {
                if (ready == false)
                    return;
            }

            //Begin the game
            StartGameSession();
        }
    }

    /// <summary>
    /// Removes the player at ID from all parallel lists. Later players move down one ID, and each
    /// owner is told its new ID. For example, removing 1 from [A,B,C] makes C player 1.
    /// </summary>
    public void DeletePlayer(int ID, bool Disconnect = false)
    {
        // A departing hat holder drops the hat first, so it is not left attached to a removed
        // player.
        if (PlayersInGame[ID].GetComponent<PlayerCtrl>().HasPlayerTheHat())
        {
            ThrowHatAccidently();
        }

        if (Disconnect)
        {
            NetworkManager.Singleton.DisconnectClient(PlayersInGame[ID].OwnerClientId);
        }

        for (int i = 0; i < PlayersCharacters.Count; i++)
        {
            ChangeCharacterStateClientRpc(PlayersCharacters[i], false);
        }
        ChangeCharacterStateClientRpc(PlayersCharacters[ID], false);

        PlayersInGame.RemoveAt(ID);
        PlayersPoints.RemoveAt(ID);
        PlayersNames.RemoveAt(ID);
        PlayersReady.RemoveAt(ID);

        // Re-enables the removed player's character for selection while PlayersCharacters[ID] is
        // still valid, just before it is removed.
        ChangeCharacterStateClientRpc(PlayersCharacters[ID], true);
        PlayersCharacters.RemoveAt(ID);

        PlayerUI.ResetPlayerDescriptions();
        for (int i = 0; i < PlayersInGame.Count; i++)
        {
            PlayersInGame[i].GetComponent<PlayerCtrl>().SetPlayerIDClientRpc(i, SpecificClient(PlayersInGame[i]));
            PlayerUI.SetPlayerDescription(i, i, PlayersNames[i], true);
            PlayerUI.PlayerReady(i, PlayersReady[i]);
        }

        UpdateInfoForClients();
        UpdatePointsData();
    }

    /// <summary>
    /// Relays a throw to every peer. Each peer creates its own cupcake, named with the thrower's
    /// ID.
    /// </summary>
    [ServerRpc]
    public void RequestToThrowCupcakeServerRpc(Vector3 ThrowPosition, Vector3 Direction, int OwnerID)
    {
        if (IsServer)
        {
            ThrowCupcakeClientRpc(ThrowPosition, Direction, OwnerID);
        }
    }

    [ClientRpc]
    private void ThrowCupcakeClientRpc(Vector3 ThrowPosition, Vector3 Direction, int OwnerID)
    {
        if (IsClient || IsHost)
        {
            GameObject CreatedCupcake = Instantiate(Cupcake, ThrowPosition, Quaternion.identity);
            CreatedCupcake.name = "Cupcake" + OwnerID.ToString();

            CreatedCupcake.GetComponent<ItemBehaviour>().FlyTo(Direction);
        }
    }

    [ClientRpc]
    private void SetChosenCharacterClientRpc(int CharacterID, ClientRpcParams clientRpcParams)
    {
        if (IsClient || IsHost)
        {
            PlayerUI.SetChoosen(CharacterID, true);
        }
    }

    [ClientRpc]
    private void HideUIClientRpc(ClientRpcParams clientRpcParams)
    {
        if (IsClient || IsHost)
        {
            PlayerUI.HideUI();
        }
    }

    [ClientRpc]
    private void ChangeCharacterStateClientRpc(int CharacterID, bool State)
    {
        if (IsClient || IsHost)
        {
            PlayerUI.CharacterState(CharacterID, State, false);
        }
    }

    [ClientRpc]
    private void ClearCharacterStatesForClientClientRpc(ClientRpcParams clientRpcParams)
    {
        if (IsClient || IsHost)
        {
            PlayerUI.ResetCharactersStates();
        }
    }

    [ClientRpc]
    private void ShowHidePrepareScreenClientRpc(bool State)
    {
        if (IsClient || IsHost)
        {
            if (PlayerOwner != null)
            {
                PlayerOwner.StopMusic();
                PlayerOwner.ActivatePlayer(true);
            }

            PlayerUI.ShowHidePrepareScreen(State);
            PlayerUI.ShowHideEndScreen(false);

            PlayerUI.ResetPlayersEndDate();
        }
    }

    public void MuteMusic()
    {
        PlayerOwner.MuteMusic();
    }

    [ClientRpc]
    private void ActivatePlayerClientRpc()
    {
        if (IsClient || IsHost)
        {
            // A player whose ID is 6 is a spectator and is left as it is.
            if (PlayerOwner != null && PlayerOwner.GetPlayerID() != 6)
            {
                PlayerOwner.ActivatePlayer(false);
            }
        }
    }

    [ClientRpc]
    private void ResetPlayersPointsListClientRpc()
    {
        if (IsClient || IsHost)
        {
            // Uses this peer's own list size: the authoritative list on the server, the mirrored
            // copy on clients.
            PlayerUI.ResetPlayersPointsList(PlayersPoints.Count);
        }
    }

    [ClientRpc]
    private void ClearPlayersInfoClientRpc()
    {
        if (IsClient || IsHost)
        {
            // The server's lists are authoritative, so only pure clients clear their copies before
            // the rebuild.
            if (IsServer == false)
            {
                PlayersPoints.Clear();
                PlayersCharacters.Clear();
                PlayersNames.Clear();
            }
        }
    }

    [ClientRpc]
    private void UpdatePlayersInfoClientRpc(int Points, int Character, string Name)
    {
        if (IsClient || IsHost)
        {
            // Appends in call order, so the n-th call fills client index n, matching server index
            // n.
            if (IsServer == false)
            {
                PlayersCharacters.Add(Character);
                PlayersPoints.Add(Points);
                PlayersNames.Add(Name);

                PlayerUI.SetPlayerPoints(PlayersPoints.Count - 1, PlayersCharacters[PlayersCharacters.Count - 1], Points);
            }
        }
    }

    [ClientRpc]
    private void SetTimeToPlayClientRpc(int TimeValue)
    {
        if (IsClient || IsHost)
        {
            PlayerUI.SetTimeToPlay(TimeValue);
        }
    }

    /// <summary>
    /// Runs on the server. The hit sound is sent only to the scoring player's owner, then points
    /// are pushed to all peers.
    /// </summary>
    public void AddPointsToPlayer(int ID, int Points)
    {
        PlayersPoints[ID] += Points;

        PlayHitSoundClientRpc(SpecificClient(PlayersInGame[ID]));

        UpdatePointsData();
        AddPointsToPlayerClientRpc(ID, Points);
        UpdateInfoForClients();
    }

    [ClientRpc]
    public void PlayHitSoundClientRpc(ClientRpcParams clientRpcParams)
    {
        if (IsClient || IsHost)
        {
            if (PlayerOwner != null)
            {
                PlayerOwner.PlayHitSound();
            }
        }
    }

    [ClientRpc]
    private void AddPointsToPlayerClientRpc(int ID, int Points)
    {
        if (IsClient || IsHost)
        {
            // The server is excluded so the points it already added are not counted twice.
            if (IsServer == false && IsOwner)
            {
                AddPointsToPlayer(ID, Points);
                UpdatePointsData();
            }
        }
    }

    #endregion    

    #region Hat of Applejack handler

    [ClientRpc]
    public void MakeHitToHatClientRpc(Vector3 HitPosition)
    {
        if (IsClient || IsHost)
        {
            hatOfApplejack.MakeHit(HitPosition);
        }
    }

    /// <summary>
    /// Only the owner of this manager sends the request; the server then tells every peer to attach
    /// the hat.
    /// </summary>
    public void SetHatToPlayerCheck(NetworkObject PlayerNetworkObject)
    {
        if (IsOwner)
        {
            RequestSetHatToPlayerServerRpc(PlayerNetworkObject);
        }
    }

    [ServerRpc]
    private void RequestSetHatToPlayerServerRpc(NetworkObjectReference PlayerNetworkObjectReference)
    {
        if (IsServer)
        {
            SetHatToPlayerClientRpc(PlayerNetworkObjectReference);
        }
    }

    [ClientRpc]
    private void SetHatToPlayerClientRpc(NetworkObjectReference PlayerNetworkObjectReference)
    {
        if (IsClient || IsHost)
        {
            // The reference is resolved to the player's object on each peer before the hat is
            // attached to its transform.
            PlayerNetworkObjectReference.TryGet(out NetworkObject PlayerNetworkObject);
            hatOfApplejack.SetToPlayerOwner(PlayerNetworkObject.transform);
        }
    }
    
    /// <summary>
    /// Both IsOwner and IsServer must hold, so only an owning server starts a hat throw.
    /// </summary>
    public void ThrowHatCheck(Vector3 StartPosition, Vector3 DirectionForce, Vector3 TorqueForce)
    {
        if (IsOwner && IsServer)
        {
            RequestToThrowHatAwayServerRpc(StartPosition, DirectionForce, TorqueForce);
        }
    }

    [ServerRpc]
    private void RequestToThrowHatAwayServerRpc(Vector3 StartPosition, Vector3 DirectionForce, Vector3 TorqueForce)
    {
        if (IsServer)
        {
            ThrowHatAwayClientRpc(StartPosition, DirectionForce, TorqueForce);
        }
    }

    [ClientRpc]
    public void ThrowHatAwayClientRpc(Vector3 StartPosition, Vector3 DirectionForce, Vector3 TorqueForce)
    {
        if (IsClient || IsHost)
        {
            hatOfApplejack.ThrowHatAway(StartPosition, DirectionForce, TorqueForce);
        }
    }

    /// <summary>
    /// Int Random.Range excludes its maximum, so each axis is -1, 0 or 1 and the torque multiplier
    /// is 5 to 29, times 1000. For example, axes (1,0,-1) with multiplier 12 give torque
    /// (12000,0,-12000).
    /// </summary>
    public void ThrowHatAccidently()
    {
        if (hatOfApplejack == null)
            return;

        Vector3 TorqueForce = new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2)) * Random.Range(5, 30) * 1000;
        Vector3 DirectionForce = new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2));

        ThrowHatCheck(hatOfApplejack.transform.position, DirectionForce, TorqueForce);
    }

    /// <summary>
    /// Builds RPC parameters that send only to the client owning the given object.
    /// </summary>
    ClientRpcParams SpecificClient(NetworkObject PlayerNetworkObject)
    {
        ClientRpcParams clientRpcParams = new ClientRpcParams();
        ClientRpcSendParams sendParams = new ClientRpcSendParams();

        List<ulong> TargetClient = new List<ulong>();
        TargetClient.Add(PlayerNetworkObject.OwnerClientId);

        sendParams.TargetClientIds = TargetClient;

        clientRpcParams.Send = sendParams;

        return clientRpcParams;
    }

    #endregion

    /// <summary>
    /// Sends the current time, waits a second, then decrements. Starting at 3, clients see 3, 2, 1,
    /// then 0, and EndGameSession runs once. If the start value is 0 or less, nothing is sent and
    /// the round never ends.
    /// </summary>
    IEnumerator TimeLeftCounter()
    {
        while (TimeLeft > 0)
        {
            UpdateTimeLeft(TimeLeft);

            yield return new WaitForSeconds(1);

            TimeLeft--;

            if (TimeLeft <= 0)
            {
                UpdateTimeLeft(TimeLeft);
                EndGameSession();
            }
        }
    }
}
