using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartMenuTests : SceneTest
{
    static string Player => AuthenticationService.Instance.PlayerId;

    static UnityTransport Transport => Object.FindObjectOfType<UnityTransport>();

    static Lobby Host(string button)
    {
        Load("StartMenu");
        Play("type NameIF Bob\nclick NetBtn\nclick " + button);
        return button == "CreateLobbyBtn" ? LobbyService.Instance.QueryLobbiesAsync().Result.Results.Single()
            : LobbyService.Instance.JoinLobbyByCodeAsync(Find("JoinCodeTxt").GetComponent<TMP_InputField>().text).Result;
    }

    static byte[] HostDataOf(string relayCode)
    {
        return RelayService.Instance.JoinAllocationAsync(relayCode).Result.HostConnectionData;
    }

    static void BackToMenuAs(string name)
    {
        Play("press Escape\nrelease Escape\nclick ToMainMenuBtn\ntype NameIF " + name + "\nclick ReloadBtn");
    }

    /// <summary>LocalBtn shows LoadScreen and loads MainGameLocal.</summary>
    [Fact]
    public void LocalBtnLoadsTheLocalGame()
    {
        Load("StartMenu");
        Find("LocalBtn").GetComponent<Button>().Click();
        Assert.True(Shown("LoadScreen"));
        Engine.Step();
        Assert.NotNull(Object.FindObjectOfType<CakePartyManagerLocal>());
    }

    /// <summary>NetBtn signs in and hides LoadScreen, a second press keeps the player; ReloadBtn signs in a new player.</summary>
    [Fact]
    public void SignInHappensOnceUntilReload()
    {
        Load("StartMenu");
        Play("type NameIF Bob\nclick NetBtn");
        string bob = Player;
        Assert.NotNull(bob);
        Play("type NameIF Ann\nclick NetBtn");
        Assert.Equal(bob, Player);
        Assert.Equal(0, Debug.ErrorCount);
        Play("click ReloadBtn");
        Assert.NotNull(Player);
        Assert.NotEqual(bob, Player);
        Assert.False(Shown("LoadScreen"));
    }

    /// <summary>With no network, a failed sign-in shows ErrorNet and hides LoadScreen, from NetBtn and ReloadBtn; NetBtn tries again.</summary>
    [Fact]
    public void FailedSignInShowsErrorNetAndCanBeTriedAgain()
    {
        Load("StartMenu");
        UnityServices.Offline = true;
        Play("type NameIF Bob\nclick NetBtn");
        Assert.True(Shown("ErrorNet") && !Shown("LoadScreen"));
        UnityServices.Offline = false;
        Play("click NetBtn");
        Assert.NotNull(Player);
        UnityServices.Offline = true;
        Play("click ReloadBtn");
        Assert.False(Shown("LoadScreen"));
        Assert.Null(Player);
    }

    /// <summary>A public lobby holding the relay code, the name child, the host, MainGame.</summary>
    [Fact]
    public void CreateLobbyBtnHostsAPublicLobbyAndLoadsTheGame()
    {
        Lobby lobby = Host("CreateLobbyBtn");
        Assert.Matches(@"^BCP\(.+\)0$", lobby.Name);
        Assert.Equal(6, lobby.MaxPlayers);
        Assert.Equal(Transport.ConnectionData, HostDataOf(lobby.Data["BCP"].Value));
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Equal(NetworkManager.Singleton.transform, Find("Bob").transform.parent);
        Assert.NotNull(Object.FindObjectOfType<CakePartyManager>());
    }

    /// <summary>A private lobby, its code shown and copied, StartGameBtn loads MainGame.</summary>
    [Fact]
    public void CreatePrivateLobbyBtnShowsTheCodeToCopyAndStartGameBtnLoadsTheGame()
    {
        Lobby lobby = Host("CreatePrivateLobbyBtn");
        Assert.True(lobby.IsPrivate);
        Assert.Equal(Transport.ConnectionData, HostDataOf(lobby.Data["BCPp"].Value));
        Assert.True(Shown("CreatePrivateLobbyScreen") && NetworkManager.Singleton.IsHost && Shown("Bob"));
        Play("click CoppyBtn");
        Assert.Equal(lobby.LobbyCode, GUIUtility.systemCopyBuffer);
        Play("click StartGameBtn");
        Assert.NotNull(Object.FindObjectOfType<CakePartyManager>());
    }

    /// <summary>A quick join by JoinLobbyBtn; Escape frees a client left on the load screen.</summary>
    [Fact]
    public void JoinLobbyBtnQuickJoinsTheOpenLobbyAsAClient()
    {
        Lobby lobby = Host("CreateLobbyBtn");
        byte[] host = Transport.ConnectionData;
        BackToMenuAs("Ann");
        Play("click JoinLobbyBtn");
        Assert.Equal(2, lobby.Players.Count);
        Assert.Equal(host, Transport.HostConnectionData);
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer && Shown("Ann"));
        Assert.True(Shown("LoadScreen"));
        Play("press Escape");
        Assert.False(Shown("LoadScreen"));
    }

    /// <summary>A client joins by the code; StartGameBtn does nothing on a client.</summary>
    [Fact]
    public void JoinPrivateLobbyBtnJoinsByTheTypedCode()
    {
        Lobby lobby = Host("CreatePrivateLobbyBtn");
        byte[] host = Transport.ConnectionData;
        Play("click StartGameBtn");
        BackToMenuAs("Ann");
        Play("type JoinCodeIF " + lobby.LobbyCode + "\nclick JoinPrivateLobbyBtn");
        Assert.Equal(2, lobby.Players.Count);
        Assert.Equal(host, Transport.HostConnectionData);
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer && Shown("Ann"));
        Play("press Escape\nrelease Escape");
        Field<Button>(Object.FindObjectOfType<StartMenuUI>(), "StartGameBtn").onClick.Invoke();
        Engine.Step();
        Assert.False(Shown("LoadScreen"));
        Assert.NotNull(Object.FindObjectOfType<StartMenuUI>());
    }

    /// <summary>The hosted lobby is pinged once 15 s of game time have passed, and the count starts again.</summary>
    [Fact]
    public void HostedLobbyIsPingedEvery15Seconds()
    {
        Lobby lobby = Host("CreatePrivateLobbyBtn");
        Play("wait 14.9");
        Assert.Null(lobby.LastHeartbeat);
        Play("wait 0.2");
        Assert.NotNull(lobby.LastHeartbeat);
        Play("wait 1");
        Assert.InRange(Field<float>(Object.FindObjectOfType<StartMenuUI>(), "heartBeat"), 13.8f, 14.2f);
    }

    /// <summary>Quick join with no open lobby and a wrong private code show their errors and leave the load screen.</summary>
    [Fact]
    public void JoinsThatFindNoLobbyShowTheirErrors()
    {
        Load("StartMenu");
        Play("click NetBtn\nclick JoinLobbyBtn");
        Assert.True(Shown("ErrorNet") && !Shown("ErrorNoLobby") && !Shown("LoadScreen"));
        Play("type JoinCodeIF WRONG1\nclick JoinPrivateLobbyBtn");
        Assert.True(Shown("ErrorMessage") && !Shown("LoadScreen"));
        Assert.False(NetworkManager.Singleton.IsListening);
    }

    /// <summary>The lobby service refuses a lobby before sign-in: ErrorNet shows, LoadScreen hides, nothing is hosted.</summary>
    [Fact]
    public void CreateLobbyBeforeSignInShowsErrorNet()
    {
        Load("StartMenu");
        Play("click CreateLobbyBtn");
        Assert.True(Shown("ErrorNet") && !Shown("LoadScreen"));
        Assert.False(NetworkManager.Singleton.IsListening);
    }
}
