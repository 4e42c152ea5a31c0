using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlinePartyTests : SceneTest
{
    static CakePartyManager Manager => Object.FindObjectOfType<CakePartyManager>();

    static UICtrl UI => Object.FindObjectOfType<UICtrl>();

    static void Host(string commands = "")
    {
        Load("StartMenu");
        Play("seed 1\ntype NameIF Bob\nclick NetBtn\nwait 1\nclick CreateLobbyBtn\nwait 1\n" + commands);
    }

    static string Text(string name)
    {
        GameObject go = Find(name);
        return go.TryGetComponent(out Text text) ? text.text : go.GetComponent<TextMeshProUGUI>().text;
    }

    static string RowName(int id) => Find(id.ToString()).transform.GetChild(1).GetComponent<TextMeshProUGUI>().text;

    static string CharacterText(int character) => Field<List<Button>>(UI, "CharactersBtns")[character].GetComponent<TextMeshProUGUI>().text;

    static List<int> Characters => Field<List<int>>(Manager, "PlayersCharacters");

    static List<NetworkObject> Players => Field<List<NetworkObject>>(Manager, "PlayersInGame");

    static PlayerCtrl Me => NetworkManager.Singleton.ConnectedClients[0].PlayerObject.GetComponent<PlayerCtrl>();

    /// <summary>
    /// A remote client connects and its player registers under the name, as its own scripts would ask.
    /// </summary>
    static void Peer(string name)
    {
        Play("connect");
        Play("rpc " + NetworkManager.Singleton.ConnectedClientsIds.Last() + " RegistPlayerServerRpc me " + name);
    }

    /// <summary>The host's player registers, its row, slider and reset buttons show, Pinkie is given and taken; a remote player registers with the next free character, the host's choice unchanged.</summary>
    [Fact]
    public void HostJoinsThePartyWithTheFirstFreeCharacter()
    {
        Host();

        Assert.Equal("Bob", RowName(0));
        Assert.True(Shown("TimeToPlaySl"));
        Assert.True(Field<Button>(UI, "ResetInGameBtn").gameObject.activeSelf);
        Assert.Equal("Занято", Text("PinkieBtn"));
        Assert.True(Shown("ChosenMark"));
        Assert.Equal(0, Field<int>(Me, "PlayerID"));
        Assert.True(Find("ReadyBtn").GetComponent<Button>().interactable);

        Peer("Ann");

        Assert.Equal(2, Object.FindObjectsOfType<PlayerCtrl>().Length);
        Assert.Equal("Ann", RowName(1));
        Assert.Equal("Занято", CharacterText(1));
        Assert.True(Shown("PinkieBtn"));
        Assert.True(Find("PinkieBtn").transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>Choosing Twilight frees Pinkie and marks Twilight taken and chosen; the selectors wrap around.</summary>
    [Fact]
    public void CharacterButtonChangesTheChoice()
    {
        Host("click SelectRightBtn\nclick TwilightBtn");

        Assert.Equal("Занято", Text("TwilightBtn"));
        Assert.Equal("Выбрать", CharacterText(0));
        Assert.True(Shown("ChosenMark"));
        Assert.Equal(new List<int> { 1 }, Characters);
        Play("click SelectLeftBtn\nclick SelectLeftBtn");
        Assert.True(Shown("RainbowPortrait"));
        Assert.False(Shown("TwilightPortrait"));
    }

    /// <summary>The slider sets the round in minutes and its label.</summary>
    [Fact]
    public void TimeSliderSetsTheRoundLength()
    {
        Host("slide TimeToPlaySl 2");

        Assert.Equal("2 минут", Text("Label"));
        Assert.Equal(120, UI.GetTimeToPlay());
    }

    /// <summary>Ready starts the countdown, places the player and dresses it as Applejack with the hat.</summary>
    [Fact]
    public void ReadyStartsTheRoundAsApplejack()
    {
        Host("click SelectRightBtn\nclick SelectRightBtn\nclick SelectRightBtn\nclick ApplejackBtn\nclick ReadyBtn");

        Assert.False(Shown("PrepareScreen"));
        Assert.Equal("3", Text("CountDown"));
        Assert.Equal(new Vector3(9, 0, 0), Me.transform.position);
        Assert.True(Shown("ChibiApplejack(Clone)"));
        Assert.True(Shown("ApplejackHat(Clone)"));

        Play("wait 4");
        Assert.Equal("Начали!", Text("CountDown"));
        Assert.True(Field<AudioSource>(Me, "Music").isPlaying);
        Assert.NotEqual(0, Find("TimersArrow").transform.eulerAngles.z);
    }

    /// <summary>W pushes the player forward and the camera follows.</summary>
    [Fact]
    public void WMovesThePlayerAndTheCamera()
    {
        Host("click ReadyBtn\nwait 4");
        Vector3 camera = Find("MainCamera").transform.position;

        Play("press W\nwait 0.5");
        Assert.False(Field<AudioSource>(Me, "Clop").mute);
        Play("release W\nstep 2");

        Assert.True(Field<AudioSource>(Me, "Clop").mute);
        Assert.True(Me.transform.position.z > 0.5f);
        Assert.True(Find("MainCamera").transform.position.z > camera.z);
    }

    /// <summary>The left button throws a cupcake ahead, one fewer, with a 0.2 s cooldown; an item made a child of it stops it and flies on.</summary>
    [Fact]
    public void LeftMouseThrowsACupcake()
    {
        Host("click ReadyBtn\nwait 4\nmouse 9 40\npress Mouse0\nrelease Mouse0");

        Assert.Equal("29", Text("CupcakesTxt"));
        Transform cupcake = Find("Cupcake0").transform;
        Assert.True(cupcake.position.z > 2);

        Transform child = Object.Instantiate(Field<GameObject>(Manager, "Cupcake"), cupcake).transform;
        Play("step");
        Vector3 stopped = cupcake.position, flying = child.position;
        Play("step");
        Assert.Equal(stopped, cupcake.position);
        Assert.NotEqual(flying, child.position);

        Play("press Mouse0\nrelease Mouse0");
        Assert.Equal("29", Text("CupcakesTxt"));
        Play("wait 0.3\npress Mouse0\nrelease Mouse0");
        Assert.Equal("28", Text("CupcakesTxt"));
    }

    /// <summary>At 0 "Конец!", then the end screen with the name, points and win mark; the player stops.</summary>
    [Fact]
    public void RoundEndShowsTheResults()
    {
        Host("click ReadyBtn\nwait 4\nmouse 9 40\npress Mouse0\nrelease Mouse0\nwait 59.5");

        Assert.Equal("Конец!", Text("CountDown"));
        Assert.False(Shown("EndScreen"));
        Play("wait 1");
        Assert.True(Shown("EndScreen"));
        Assert.Equal("Bob", Text("PlayersNameTxt0"));
        Assert.Equal("0", Text("PointsTxt0"));
        Assert.True(Shown("WinsGO0"));
        Assert.True(Shown("Pinkie"));
        Assert.Equal("30", Text("CupcakesTxt"));
        Play("press W\nwait 0.5\nrelease W");
        Assert.Equal(new Vector3(9, 0, 0), Me.transform.position);
    }

    /// <summary>ResetBtn at the end, or ResetInGameBtn mid-round (stopping the timer), brings back the prepare screen, clearing ready marks, points, the hat and obstacles.</summary>
    [Fact]
    public void ResetButtonsReturnToThePrepareScreen()
    {
        Host("click SelectRightBtn\nclick SelectRightBtn\nclick SelectRightBtn\nclick ApplejackBtn\nslide TimeToPlaySl 1\nclick ReadyBtn\nwait 4");
        Manager.AddPointsToPlayer(0, 3);
        Play("wait 60.5\nclick ResetBtn");

        Assert.True(Shown("PrepareScreen"));
        Assert.False(Shown("EndScreen"));
        Assert.False(Shown("ReadyMark"));
        Assert.False(Shown("ApplejackHat(Clone)"));
        Assert.Equal(new List<int> { 0 }, Field<List<int>>(Manager, "PlayersPoints"));
        Assert.Equal("0", Find("PlayersPointsTxt0").GetComponent<TMPro.TextMeshProUGUI>().text);

        Play("click ReadyBtn\nwait 5");
        Object.FindObjectOfType<ObstacleManager>().SpawnObstacle(2, new Vector3(0, 0, 9), 0, 1, null);
        Play("press Escape\nrelease Escape\nclick ResetInGameBtn\nwait 3");

        Assert.True(Shown("PrepareScreen"));
        Assert.False(Shown("PauseScreen"));
        Assert.False(Shown("ApplejackHat(Clone)"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Obstacle"));
        Assert.Equal(0, Field<int>(Manager, "TimeLeft"));
        Assert.False(Shown("EndScreen"));
    }

    /// <summary>A client that leaves is removed from the party; losing the host returns to StartMenu.</summary>
    [Fact]
    public void LeavingClientIsRemoved()
    {
        Host();
        Peer("Ann");
        Assert.Equal("Ann", RowName(1));

        Play("disconnect 1\nstep 2");

        Assert.False(Shown("1"));
        Assert.Single(Players);
        Assert.False(NetworkManager.Singleton.ConnectedClients.ContainsKey(1));
        Assert.Equal(0, Debug.ErrorCount);

        Field<System.Action<ulong>>(Manager, "ClientDissconnectBehaviour").Invoke(0);
        Play("step");
        Assert.True(Shown("LocalBtn"));
        Assert.False(NetworkManager.Singleton.IsListening);
    }

    /// <summary>Escape toggles the pause menu, MuteMusicBtn mutes the music, ToMainMenuBtn returns to StartMenu.</summary>
    [Fact]
    public void PauseMenuMutesAndLeaves()
    {
        Host("press Escape\nrelease Escape");
        Assert.True(Shown("PauseScreen"));
        Play("press Escape\nrelease Escape");
        Assert.False(Shown("PauseScreen"));

        Play("press Escape\nrelease Escape\nclick MuteMusicBtn");
        Assert.True(Field<AudioSource>(Me, "Music").mute);
        Play("click MuteMusicBtn");
        Assert.False(Field<AudioSource>(Me, "Music").mute);

        Play("click ToMainMenuBtn\nstep");
        Assert.True(Shown("NetBtn"));
        Assert.False(NetworkManager.Singleton.IsListening);
    }

    /// <summary>Rule: a new player gets the smallest character no one holds, rescanning after each taken one.</summary>
    [Fact]
    public void NewPlayersGetTheFirstFreeCharacter()
    {
        Host("click SelectRightBtn\nclick SelectRightBtn\nclick FluttershyBtn");

        Peer("Ann");
        Peer("Cid");
        Peer("Dot");

        Assert.Equal(new List<int> { 2, 0, 1, 3 }, Characters);
        Assert.Equal(new[] { "Занято", "Занято", "Занято", "Занято", "Выбрать" }, new[] { 0, 1, 2, 3, 4 }.Select(CharacterText));
    }

    /// <summary>Rule: every player with the top score wins, ties included; the others do not.</summary>
    [Fact]
    public void TiedTopScoresAllWin()
    {
        Host("slide TimeToPlaySl 1");
        Peer("Ann");
        Peer("Cid");

        Play("click ReadyBtn\nrpc 1 PlayerReadyServerRpc 1");
        Assert.True(Shown("PrepareScreen"));
        Play("rpc 2 PlayerReadyServerRpc 2\nwait 4");
        Assert.Equal(new Vector3(9, 0, 0), Me.transform.position);
        Manager.AddPointsToPlayer(1, 2);
        Manager.AddPointsToPlayer(2, 1);
        Manager.AddPointsToPlayer(2, 1);
        Play("wait 60.5");

        Assert.Equal(new[] { "0", "2", "2" }, new[] { "PointsTxt0", "PointsTxt1", "PointsTxt2" }.Select(Text));
        Assert.Equal("Cid", Text("PlayersNameTxt2"));
        Assert.False(Shown("WinsGO0"));
        Assert.True(Shown("WinsGO1"));
        Assert.True(Shown("WinsGO2"));
    }

    /// <summary>Rule: a player registering mid-round is a spectator (ID 6, UI hidden) until a reset registers it; one who leaves first is not.</summary>
    [Fact]
    public void MidRoundJoinerSpectatesUntilReset()
    {
        Host("click ReadyBtn");

        Peer("Ann");
        Peer("Cid");

        Assert.Single(Players);
        Assert.False(Shown("1"));
        Assert.True(Shown("StatusScreen"));

        Play("disconnect 2\nstep\npress Escape\nrelease Escape\nclick ResetInGameBtn");

        Assert.Equal(0, Debug.ErrorCount);
        Assert.Equal(2, Players.Count);
        Assert.True(Shown("1"));
        Assert.True(Shown("StatusScreen"));
        Assert.Empty(Field<List<NetworkObject>>(Manager, "UnregistPlayers"));
    }

    /// <summary>Rule: a client registering twice is refused and its player despawned; an ID of -1 readies no one.</summary>
    [Fact]
    public void DuplicateRegistrationIsRefused()
    {
        Host();
        Peer("Ann");

        Play("rpc 1 PlayerReadyServerRpc -1\nrpc 1 RegistPlayerServerRpc me Ann\nstep");

        Assert.Equal(2, Players.Count);
        Assert.False(Shown("2"));
        Assert.Single(Object.FindObjectsOfType<PlayerCtrl>());
        Assert.True(Shown("PrepareScreen"));
        Assert.False(Shown("ReadyMark"));
    }

    /// <summary>Rule: kicking a row disconnects that client, renumbers the later players and frees the character.</summary>
    [Fact]
    public void KickRenumbersAndFreesTheCharacter()
    {
        Host();
        Peer("Ann");
        Peer("Cid");

        Play("rpc 2 PlayerReadyServerRpc 2\nclick 1\nstep 2");

        Assert.Equal(new List<int> { 0, 2 }, Characters);
        Assert.Equal("Cid", RowName(1));
        Assert.True(Find("1").transform.GetChild(2).gameObject.activeSelf);
        Assert.False(Shown("2"));
        Assert.Equal("Выбрать", CharacterText(1));
        Assert.False(NetworkManager.Singleton.ConnectedClients.ContainsKey(1));
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>Rule: a character another player holds, or an unknown player ID, is refused.</summary>
    [Fact]
    public void CharacterHeldByAnotherIsRefused()
    {
        Host();
        Peer("Ann");

        Play("rpc 1 ChangePrepareCharacterServerRpc 1 Pinkie\nrpc 1 ChangePrepareCharacterServerRpc 7 Rarity");

        Assert.Equal("Занято", CharacterText(0));
        Assert.Equal("Занято", CharacterText(1));
        Assert.Equal("Выбрать", CharacterText(4));
    }
}
