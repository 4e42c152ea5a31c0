/*
 * Drives the start menu. Local play loads a scene directly, while net play first signs in
 * anonymously to Unity Services under a profile named from the name field. Hosting creates a Relay
 * allocation, stores its join code in lobby data, sets the transport to host and starts the host.
 * Joining reads that code back from a lobby, sets the transport to client and starts the client. A
 * non-null hostLobby keeps a 15-second heartbeat going from Update. Failures are caught, logged
 * and shown on an error panel, and the load screen is hidden.
 */
using System;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class StartMenuUI : NetworkBehaviour
{
    /// <summary>
    /// Used both as the Relay allocation size and as the lobby's player limit.
    /// </summary>
    const int PlayerCount = 6;

    [SerializeField] AudioSource ButtonClick;
    [SerializeField] AudioSource Selected;
    [SerializeField] GameObject LoadScreen;
    [SerializeField] GameObject CreatePrivateLobbyScreen;

    [SerializeField] GameObject ErrorMessage;
    [SerializeField] GameObject ErrorNoLobby;
    [SerializeField] GameObject ErrorNet;

    [SerializeField] Button LocalBtn;
    [SerializeField] Button NetBtn;
    [SerializeField] Button ReloadBtn;
    [SerializeField] Button CreateLobbyBtn;
    [SerializeField] Button CreatePrivateLobbyBtn;
    [SerializeField] Button JoinLobbyBtn;
    [SerializeField] Button JoinPrivateLobbyBtn;
    [SerializeField] Button CoppyBtn;
    [SerializeField] Button StartGameBtn;

    [SerializeField] TMP_InputField NameIF;
    [SerializeField] TMP_InputField JoinCodeIF;
    [SerializeField] TMP_InputField JoinCodeTxt;

    /// <summary>
    /// Set only by the two create methods; while it is non-null, Update keeps pinging the lobby.
    /// </summary>
    Lobby hostLobby;
    private void Start()
    {
        // Each button that starts slow work shows the load screen first, and the called method
        // hides it on error.
        LocalBtn.onClick.AddListener(() => {
            LoadScreen.SetActive(true);
            SceneManager.LoadScene("MainGameLocal");
        });
        NetBtn.onClick.AddListener(() => {
            LoadScreen.SetActive(true);
            Authenticate();
        });
        ReloadBtn.onClick.AddListener(() => {
            ReAuthenticate();
        });
        //LobbyStart
        CreateLobbyBtn.onClick.AddListener(() => {
            LoadScreen.SetActive(true);
            CreateLobby();
        });
        CreatePrivateLobbyBtn.onClick.AddListener(() => {
            LoadScreen.SetActive(true);
            CreatePrivateLobby();
        });
        CoppyBtn.onClick.AddListener(() => {
            // Copies the private lobby code shown after CreatePrivateLobby.
            GUIUtility.systemCopyBuffer = JoinCodeTxt.text;
        });
        StartGameBtn.onClick.AddListener(() => {
            StartGame();
        });
        JoinLobbyBtn.onClick.AddListener(() => {
            LoadScreen.SetActive(true);
            JoinFirstLobby();
        });
        JoinPrivateLobbyBtn.onClick.AddListener(() => {
            LoadScreen.SetActive(true);
            JoinPrivateLobby(JoinCodeIF.text);
        });
        //LobbyEnd
    }
    /// <summary>
    /// Seconds left until the next heartbeat ping.
    /// </summary>
    float heartBeat = 15;

    private void Update()
    {
        // The method is async void, so Update doesn't wait on the ping; the timer is reset before
        // the await, so a pending ping isn't sent again.
        LobbyHeartBeat();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Gives the player a manual way out if a service call never returns.
            LoadScreen.SetActive(false);
        }
    }
    async void LobbyHeartBeat()
    {
        if (hostLobby != null)
        {
            heartBeat -= Time.deltaTime;
            if (heartBeat < 0)
            {
                heartBeat = 15;
                await LobbyService.Instance.SendHeartbeatPingAsync(hostLobby.Id);
            }
        }
    }

    async void ReAuthenticate()
    {
        LoadScreen.SetActive(true);
        try
        {
            // Clearing cached credentials makes the next anonymous sign-in, under the profile from
            // the name field, a fresh sign-in instead of reusing the old session.
            AuthenticationService.Instance.SignOut(true);

            var Option = new InitializationOptions();
            Option.SetProfile(NameIF.text);

            await UnityServices.InitializeAsync(Option);
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            LoadScreen.SetActive(false);
        }
        catch (Exception e)
        {
            ErrorNet.SetActive(true);
            LoadScreen.SetActive(false);
            Debug.Log(e);
        }
    }
    async void Authenticate()
    {
        try 
        {
            // Services are set up and signed in only once; a second press of the net button just
            // hides the load screen, unless the sign-in failed.
            if (UnityServices.State != ServicesInitializationState.Initialized || !AuthenticationService.Instance.IsSignedIn)
            {
                var Option = new InitializationOptions();
                Option.SetProfile(NameIF.text);

                await UnityServices.InitializeAsync(Option);
                await AuthenticationService.Instance.SignInAnonymouslyAsync();
            }
            LoadScreen.SetActive(false);
        }
        catch (Exception e)
        {
            ErrorNet.SetActive(true);
            LoadScreen.SetActive(false);
            Debug.Log(e);
        }
    }

    async void CreateLobby()
    {
        try
        {
            // The allocation reserves relay slots for PlayerCount; the join code is what clients
            // need to reach it.
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(PlayerCount);
            string JoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            // Adds start-up time and lobby count to the name; at 12.5 seconds with 3 lobbies
            // listed, the name is "BCP(12.5)3".
            string TimeCode = $"({Time.realtimeSinceStartup})";
            
            var lobbyOptions = new CreateLobbyOptions()
            {
                Data = new System.Collections.Generic.Dictionary<string, DataObject>
                {
                    {"BCP", new DataObject(DataObject.VisibilityOptions.Public, JoinCode) },
                },
            };
            QueryResponse ActiveLobbyes = await Lobbies.Instance.QueryLobbiesAsync();
            Lobby lobby = await LobbyService.Instance.CreateLobbyAsync("BCP"+ TimeCode + ActiveLobbyes.Results.Count,PlayerCount,lobbyOptions);

            // Relay host data must be on the transport before StartHost, or the host won't listen
            // through the relay.
            FindObjectOfType<UnityTransport>().SetHostRelayData(allocation.RelayServer.IpV4,(ushort)allocation.RelayServer.Port,allocation.AllocationIdBytes,allocation.Key,allocation.ConnectionData);
            hostLobby = lobby;
            // The clone under the NetworkManager carries the typed player name as its object name.
            GameObject Name = Instantiate(new GameObject("Name"), NetworkManager.Singleton.transform);
            Name.name = NameIF.text;

            NetworkManager.Singleton.StartHost();
            // A public host goes straight into the game scene without waiting for players.
            StartGame();
        }
        catch (Exception e)
        {
            ErrorNet.SetActive(true);
            LoadScreen.SetActive(false);
            Debug.Log(e);
        }
    }
    async void CreatePrivateLobby()
    {
        try
        {
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(PlayerCount);
            string JoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            string TimeCode = $"({Time.realtimeSinceStartup})";

            var lobbyOptions = new CreateLobbyOptions()
            {
                IsPrivate = true,
                Data = new System.Collections.Generic.Dictionary<string, DataObject>
                {
                    {"BCPp", new DataObject(DataObject.VisibilityOptions.Public, JoinCode) },
                }
            };
            
            QueryResponse ActiveLobbyes = await Lobbies.Instance.QueryLobbiesAsync();
            Lobby lobby = await LobbyService.Instance.CreateLobbyAsync("BCPp" + TimeCode + ActiveLobbyes.Results.Count,PlayerCount,lobbyOptions);

            FindObjectOfType<UnityTransport>().SetHostRelayData(allocation.RelayServer.IpV4,(ushort)allocation.RelayServer.Port,allocation.AllocationIdBytes,allocation.Key,allocation.ConnectionData);
            hostLobby = lobby;
            GameObject Name = Instantiate(new GameObject("Name"), NetworkManager.Singleton.transform);
            Name.name = NameIF.text;

            NetworkManager.Singleton.StartHost();

            LoadScreen.SetActive(false);
            // A private host stays on this screen to share the code, and StartGameBtn starts the
            // match later.
            CreatePrivateLobbyScreen.SetActive(true);
            // This is the lobby code, not the relay code: joiners pass it to JoinLobbyByCodeAsync,
            // which returns the lobby holding the relay code.
            JoinCodeTxt.text = lobby.LobbyCode;
        }
        catch (Exception e)
        {
            ErrorNet.SetActive(true);
            LoadScreen.SetActive(false);
            Debug.Log(e);
        }
    }
    async void JoinFirstLobby()
    {
        try
        {
            Lobby lobby = await Lobbies.Instance.QuickJoinLobbyAsync();
            QueryResponse ActiveLobbyes = await Lobbies.Instance.QueryLobbiesAsync();
            // An empty listing or a null lobby goes to the no-lobby message instead of the network
            // error.
            if (ActiveLobbyes.Results.Count == 0  || lobby == null)
            {
                ErrorNoLobby.SetActive(true);
                LoadScreen.SetActive(false);
                return;
            }
            // A lobby that has no "BCP" entry throws KeyNotFoundException, which the catch shows as
            // a network error.
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(lobby.Data["BCP"].Value);
            
            // Client relay data includes the host's connection data and must be set before
            // StartClient.
            FindObjectOfType<UnityTransport>().SetClientRelayData(joinAllocation.RelayServer.IpV4, (ushort)joinAllocation.RelayServer.Port, joinAllocation.AllocationIdBytes, joinAllocation.Key, joinAllocation.ConnectionData, joinAllocation.HostConnectionData);

            GameObject Name = Instantiate(new GameObject("Name"), NetworkManager.Singleton.transform);
            Name.name = NameIF.text;

            // Clients don't load the game scene themselves; they wait for the host's networked
            // scene load.
            NetworkManager.Singleton.StartClient();
        }
        catch (Exception e)
        {
            ErrorNet.SetActive(true);
            LoadScreen.SetActive(false);
            Debug.Log(e);
        }
    }
    async void JoinPrivateLobby(string JoinCode)
    {
        try
        {   
            Lobby lobby = await Lobbies.Instance.JoinLobbyByCodeAsync(JoinCode);
            // Codes from public lobbies fail here because only the "BCPp" key is read, and that
            // failure lands in the catch.
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(lobby.Data["BCPp"].Value);

            FindObjectOfType<UnityTransport>().SetClientRelayData(joinAllocation.RelayServer.IpV4, (ushort)joinAllocation.RelayServer.Port, joinAllocation.AllocationIdBytes, joinAllocation.Key, joinAllocation.ConnectionData, joinAllocation.HostConnectionData);

            GameObject Name = Instantiate(new GameObject("Name"), NetworkManager.Singleton.transform);
            Name.name = NameIF.text;

            NetworkManager.Singleton.StartClient();

        }
        catch (Exception e)
        {
            Debug.Log(e);
            LoadScreen.SetActive(false);
            // Join-by-code failures show ErrorMessage rather than the network error panel.
            ErrorMessage.SetActive(true);
        }
    }
    void StartGame()
    {
        // Only the server may start the networked scene load, which takes connected clients along;
        // on clients the button does nothing.
        if (IsServer)
        {
            LoadScreen.SetActive(true);
            NetworkManager.SceneManager.LoadScene("MainGame", LoadSceneMode.Single);
        }
    }
}
