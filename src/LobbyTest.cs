/*
 * Drives anonymous sign-in and a Relay-backed lobby from three UI buttons. Authenticate shows the
 * create and join buttons only after sign-in succeeds. Creating a lobby gets a Relay allocation,
 * stores its join code in the lobby data under "BCP" and starts a host. Joining quick-joins any
 * lobby, reads that code, joins the allocation and starts a client. While this instance hosts a
 * lobby, Update sends a heartbeat to the lobby every 15 seconds.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using Unity.Netcode.Transports.UTP;
using UnityEngine.UI;
using Unity.Services.Lobbies;
using Unity.Services.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;

public class LobbyTest : NetworkBehaviour
{
    [SerializeField] Button CreateLobbyBtn;
    [SerializeField] Button JoinLobbyBtn;
    [SerializeField] Button AuthenticateBtn;
    [SerializeField] InputField NameTxt;

    /// <summary>
    /// Set only after CreateLobby succeeds, and a non-null value is what switches on the heartbeat.
    /// </summary>
    Lobby hostLobby = null;
    UnityTransport unityTransport;
    /// <summary>
    /// Seconds left until the next heartbeat ping. At 60 fps it drops by about 0.0167 per frame, so
    /// a ping goes out after roughly 900 frames.
    /// </summary>
    float heartBeat = 15f;

    void Awake()
    {
        unityTransport = FindObjectOfType<UnityTransport>();
        CreateLobbyBtn.onClick.AddListener(() => 
        { 
            CreateLobby();
        });

        JoinLobbyBtn.onClick.AddListener(() =>
        {
            JoinFirstLobby();
        });
        AuthenticateBtn.onClick.AddListener(() => 
        {
            Authenticate();
        });
    }

    void Update()
    {
        LobbyHeartBeat();
    }

    /// <summary>
    /// Called every frame as async void, so Update never waits on it. The timer is reset before the
    /// await, so later frames do not send a second ping while one is still in flight.
    /// </summary>
    async void LobbyHeartBeat()
    {
        if (hostLobby != null)
        {
            heartBeat -= Time.deltaTime;
            if (heartBeat < 0f)
            {
                heartBeat = 15f;
                await LobbyService.Instance.SendHeartbeatPingAsync(hostLobby.Id);
            }
        }
    }

    async void Authenticate()
    {
        // Once signed in, further clicks do nothing; a failed sign-in can be tried again.
        if (UnityServices.State != ServicesInitializationState.Initialized || !AuthenticationService.Instance.IsSignedIn)
        {
            await UnityServices.InitializeAsync();
            await AuthenticationService.Instance.SignInAnonymouslyAsync();

            CreateLobbyBtn.gameObject.SetActive(true);
            JoinLobbyBtn.gameObject.SetActive(true);
            AuthenticateBtn.gameObject.SetActive(false);
            NameTxt.gameObject.SetActive(false);
        }
    }

    async void CreateLobby()
    {
        try
        {
            // The allocation size of 6 and the lobby's maximum of 6 are separate limits and are
            // kept equal.
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(6);
            string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

            // The join code is public lobby data, so any client that finds the lobby can read it
            // and join the same Relay allocation.
            CreateLobbyOptions options = new CreateLobbyOptions()
            {
                Data = new Dictionary<string, DataObject>
                {
                    { "BCP", new DataObject(
                        visibility: DataObject.VisibilityOptions.Public,
                        value: joinCode) }
                }
            };

            Lobby lobby = await LobbyService.Instance.CreateLobbyAsync("BCPLobby", 6, options);

            // The relay data has to be on the transport before StartHost, so the host listens
            // through the allocation.
            FindObjectOfType<UnityTransport>().SetHostRelayData(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData);
            hostLobby = lobby;
            NetworkManager.Singleton.StartHost();
        }
        catch (LobbyServiceException e) 
        {
            Debug.Log(e);
        }
    }


    async void JoinFirstLobby()
    {
        try
        {
            // Takes whatever lobby the service picks and expects the host's "BCP" entry to hold a
            // Relay join code.
            Lobby lobby = await Lobbies.Instance.QuickJoinLobbyAsync();
            JoinAllocation allocation = await RelayService.Instance.JoinAllocationAsync(lobby.Data["BCP"].Value);

            // The client also passes the host's connection data so the transport can reach the
            // host through Relay.
            FindObjectOfType<UnityTransport>().SetClientRelayData(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData, allocation.HostConnectionData);
            NetworkManager.Singleton.StartClient();
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e);
        }
    }

}
