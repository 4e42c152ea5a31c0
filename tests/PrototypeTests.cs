/*
 * Drives the Prototype and Prototype2 scenes through SceneTest's Load and Play command strings.
 * Host loads a scene, signs in and creates a lobby so the local peer becomes host, then returns
 * its player object. Remote adds a second peer with the "connect" command and finds its player by
 * the id that command prints. The reflection helpers read a component's private net data, change
 * its rotation, write it into another copy's variable and step a frame, so the tests can check how
 * each copy applies a received transform.
 */
using System.Linq;
using System.Reflection;
using Unity.Multiplayer.Samples.Utilities.ClientAuthority;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PrototypeTests : SceneTest
{
    /// <summary>
    /// Instance members of any visibility, used by Get and Set to reach properties.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static GameObject Host(string scene)
    {
        Load(scene);
        Play("click AuthenticateBtn\nclick CreateLobbyBtn");
        return NetworkManager.Singleton.ConnectedClients[0].PlayerObject.gameObject;
    }

    static GameObject Remote()
    {
        // The client id is the second space-separated word of what connect prints, and it keys
        // ConnectedClients.
        ulong id = ulong.Parse(Play("connect").Split(' ')[1]);
        return NetworkManager.Singleton.ConnectedClients[id].PlayerObject.gameObject;
    }

    /// <summary>
    /// Single throws unless exactly one lobby is listed, so this also checks that no other lobby
    /// exists.
    /// </summary>
    static Lobby OnlyLobby => LobbyService.Instance.QueryLobbiesAsync().Result.Results.Single();

    static byte[] Relay(bool host)
    {
        UnityTransport transport = Object.FindObjectOfType<UnityTransport>();
        // The host reads its own ConnectionData while a client reads HostConnectionData, so equal
        // arrays show the client joined the host's allocation.
        return host ? transport.ConnectionData : transport.HostConnectionData;
    }

    static string Health(GameObject player) => player.GetComponentInChildren<Text>().text;

    /// <summary>An apple on the player: PlayerTest's apples are spawned by the server, PlayerTest2's are local copies.</summary>
    static void Hit<T>(GameObject player, int times = 1) where T : Component
    {
        for (int i = 0; i < times; i++)
        {
            // The prefab comes from the component's "Apple" field and is placed on the player, so
            // it hits at once.
            GameObject apple = Object.Instantiate(Field<GameObject>(player.GetComponent<T>(), "Apple"), player.transform.position, Quaternion.identity);
            if (typeof(T) == typeof(PlayerTest))
            {
                apple.GetComponent<NetworkObject>().Spawn();
            }
            // One step per apple lets each hit count before the next one is made.
            Engine.Step();
        }
    }

    static object Get(object target, string member) => target.GetType().GetProperty(member, Any).GetValue(target);

    static void Set(object target, string member, object value) => target.GetType().GetProperty(member, Any).SetValue(target, value);

    static void Deliver(Component copy, object data)
    {
        // Writing Value directly puts the data on the copy, and the step lets the copy apply it.
        Set(Field<object>(copy, "playerNetData"), "Value", data);
        Engine.Step();
    }

    static object Sent(Component owner, Quaternion rotation)
    {
        object data = Get(Field<object>(owner, "playerNetData"), "Value");
        // The rotation is set on the value that was read, so the test decides what the copy
        // receives.
        Set(data, "Rotation", rotation);
        return data;
    }

    /// <summary>Sign-in swaps the buttons (tried again after a failure), the host keeps "BCPLobby" alive, another machine quick-joins.</summary>
    [Fact]
    public void LobbyTestSignsInHostsAndQuickJoins()
    {
        Load("Prototype");
        // With services offline the first sign-in fails and AuthenticateBtn stays shown, so the
        // second click is a retry.
        UnityServices.Offline = true;
        Play("click AuthenticateBtn");
        Assert.True(Shown("AuthenticateBtn"));
        UnityServices.Offline = false;
        Play("click AuthenticateBtn");
        Assert.True(Shown("CreateLobbyBtn") && Shown("JoinLobbyBtn") && !Shown("AuthenticateBtn") && !Shown("NameTxt"));
        Play("click CreateLobbyBtn");
        Lobby lobby = OnlyLobby;
        byte[] host = Relay(true);
        Assert.Equal("BCPLobby", lobby.Name);
        Assert.True(NetworkManager.Singleton.IsHost);
        // 15.1 s of game time passes the 15 s heartbeat period, so a ping must have been sent.
        Play("wait 15.1");
        Assert.NotNull(lobby.LastHeartbeat);
        // LobbyService is not reset here, so the lobby survives and the reloaded scene joins it as
        // a second machine.
        Engine.Reset();
        UnityServices.Reset();
        AuthenticationService.Reset();
        Load("Prototype");
        Play("click AuthenticateBtn\nclick JoinLobbyBtn");
        Assert.Equal(2, lobby.Players.Count);
        Assert.Equal(host, Relay(false));
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
    }

    /// <summary>Move, aim, an apple carried 3 above every 0.5 s, Fire1 throws it.</summary>
    [Fact]
    public void PlayerTestOwnerMovesAimsAndThrowsItsCarriedApple()
    {
        GameObject player = Host("Prototype");
        PlayerTest test = player.GetComponent<PlayerTest>();
        Play("wait 0.5");
        GameObject apple = test.AppleToThrow;
        Assert.Equal(player.transform.position + Vector3.up * 3, apple.transform.position);
        Play("axis Horizontal 1\nmouse 1000 0\nwait 0.5");
        Assert.True(player.transform.position.x > 0.5f && Camera.main.transform.position.x > 0.5f);
        // A mouse move of 1000 turns the player to a yaw of 90, compared to one decimal place.
        Assert.Equal(90, player.transform.eulerAngles.y, 1);
        Play("press Fire1");
        Assert.Null(test.AppleToThrow);
        float x = apple.transform.position.x;
        Play("step");
        // One physics step after the throw gives a speed of 2000 × fixedDeltaTime; with a step of
        // 0.02 that is 40.
        Assert.Equal(2000 * Time.fixedDeltaTime, apple.GetComponent<Rigidbody>().velocity.magnitude, 1);
        Play("step 4");
        Assert.True(apple.transform.position.x > x + 1);
        // 0.6 s is more than the 0.5 s period, so a new apple is carried again.
        Play("wait 0.6");
        Assert.NotNull(test.AppleToThrow);
    }

    /// <summary>PlayerTest: an apple hit costs 10 health; at 0 the owner is out and comes back after 3 s with 100.</summary>
    [Fact]
    public void PlayerTestHitsCostTenAndTheOwnerComesBackAfterThreeSeconds()
    {
        GameObject player = Host("Prototype");
        Hit<PlayerTest>(player);
        Assert.Equal("90", Health(player));
        // Ten hits of 10 take health from 100 to 0, and the owner is moved to y -10.
        Hit<PlayerTest>(player, 9);
        Assert.Equal(new Vector3(0, -10, 0), player.transform.position);
        Play("wait 2.9");
        Assert.Equal("0", Health(player));
        // 2.9 s still shows 0, and 0.2 s more crosses the 3 s return, which restores 100.
        Play("wait 0.2");
        Assert.Equal("100", Health(player));
        Assert.Equal(Vector3.up * 0.5f, player.transform.position);
    }

    /// <summary>Fire1 throws a new apple at once; a client's throw reaches the others as a copy with the force clamped.</summary>
    [Fact]
    public void PlayerTest2ThrowsAtOnceAndTheServerClampsTheCopy()
    {
        GameObject player = Host("Prototype2");
        Play("mouse 1000 0\nstep\npress Fire1");
        GameObject apple = Find("Apple(Clone)");
        Assert.Equal(player.transform.position + Vector3.up * 2.5f, apple.transform.position);
        Assert.False(apple.GetComponent<Rigidbody>().isKinematic);
        Remote();
        // A force of 5000 is sent, and the copy's speed after one step is 20, which shows the
        // clamp.
        Play("rpc 1 RequestThrowServerRpc 0,0,0 5000,0,0");
        GameObject copy = Find("Apple(Clone)");
        Assert.NotEqual(apple, copy);
        Play("step");
        Assert.Equal(20, copy.GetComponent<Rigidbody>().velocity.magnitude, 3);
    }

    /// <summary>PlayerTest2: the server's damage reaches every copy; the owner goes out and back, another copy restarts at 100.</summary>
    [Fact]
    public void PlayerTest2DamageReachesEveryCopy()
    {
        GameObject player = Host("Prototype2");
        GameObject remote = Remote();
        Hit<PlayerTest2>(remote);
        Assert.Equal("90", Health(remote));
        Hit<PlayerTest2>(remote, 9);
        // The tenth hit empties health on a copy the host does not own, which restarts at 100 in
        // place.
        Assert.Equal("100", Health(remote));
        Hit<PlayerTest2>(player, 10);
        // Here the owner's copy is moved to y 10, where PlayerTest moves it to y -10.
        Assert.Equal(new Vector3(0, 10, 0), player.transform.position);
        Play("wait 3.1");
        Assert.Equal("100", Health(player));
        Assert.Equal(Vector3.up, player.transform.position);
    }

    /// <summary>The owner publishes its transform, another copy takes it; ClientNetworkTransform leaves the owner in charge.</summary>
    [Fact]
    public void PlayerNetworkCtrlCopiesFollowTheOwnersFullRotation()
    {
        GameObject owner = Host("Prototype");
        GameObject copy = Remote();
        Play("axis Horizontal 1\nwait 0.3");
        // A pitch of 10 and a yaw of 90 are sent, so the copy's checks below show whether both
        // angles arrive.
        object sent = Sent(owner.GetComponent<PlayerNetworkCtrl>(), Quaternion.Euler(10, 90, 0));
        Assert.Equal(owner.transform.position, (Vector3)Get(sent, "Position"));
        Deliver(copy.GetComponent<PlayerNetworkCtrl>(), sent);
        Assert.Equal((Vector3)Get(sent, "Position"), copy.transform.position);
        Assert.Equal(10, copy.transform.eulerAngles.x, 2);
        Assert.Equal(90, copy.transform.eulerAngles.y, 2);
        Assert.True(owner.GetComponent<ClientNetworkTransform>().CanCommitToTransform);
        Assert.False(copy.GetComponent<ClientNetworkTransform>().CanCommitToTransform);
    }

    /// <summary>PlayerNetworkTest sends the yaw only: a copy loses the pitch.</summary>
    [Fact]
    public void PlayerNetworkTestCopiesFollowTheYawOnly()
    {
        GameObject owner = Host("Prototype2");
        GameObject copy = Remote();
        Deliver(copy.GetComponent<PlayerNetworkTest>(), Sent(owner.GetComponent<PlayerNetworkTest>(), Quaternion.Euler(10, 90, 0)));
        Assert.Equal(0, copy.transform.eulerAngles.x, 2);
        // The yaw arrives while the pitch reads 0, because only the yaw is applied.
        Assert.Equal(90, copy.transform.eulerAngles.y, 2);
    }
}
