using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlinePlayTests : SceneTest
{
    private const string Applejack = "\nclick SelectRightBtn\nclick SelectRightBtn\nclick SelectRightBtn\nclick ApplejackBtn";

    /// <summary>
    /// A remote client, Ann, joins, registers and gets ready, as her own scripts would ask.
    /// </summary>
    private const string Ann = "\nconnect\nrpc 1 RegistPlayerServerRpc me Ann\nrpc 1 PlayerReadyServerRpc 1";

    private static PlayerCtrl Round(string before = "")
    {
        Load("StartMenu");
        Play("seed 1\ntype NameIF Bob\nclick NetBtn\nwait 1\nclick CreateLobbyBtn\nwait 1" + before + "\nclick ReadyBtn\nwait 4");
        return NetworkManager.Singleton.ConnectedClients[0].PlayerObject.GetComponent<PlayerCtrl>();
    }

    private static GameObject Place(int obstacle, float x, float z, Transform follow = null)
    {
        Object.FindObjectOfType<ObstacleManager>().SpawnObstacle(obstacle, new Vector3(x, 0, z), 0, 0, follow);
        GameObject placed = Engine.Objects.Last(go => go != null && go.tag == "Obstacle");
        Engine.Step();
        return placed;
    }

    private static void Throw(float x, float z, float dx, int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            Object.FindObjectOfType<CakePartyManager>().RequestToThrowCupcakeServerRpc(new Vector3(x, 1, z), new Vector3(dx, 0, 0), 0);
        }
        Play("step 3");
    }

    private static string Text(string name) => Find(name).GetComponent<Text>().text;

    private static int Saturation(PlayerCtrl player) => Field<NetworkVariable<int>>(player, "Saturation").Value;

    private static string Points(int id) => Find("PlayersPointsTxt" + id).GetComponent<TMPro.TextMeshProUGUI>().text;

    /// <summary>The host's cupcake on Ann scores for the host with the hit sound; Ann's on the host scores for her and fills the host's saturation with the vignette.</summary>
    [Fact]
    public void CupcakeHitScoresAndFillsSaturation()
    {
        PlayerCtrl me = Round(Ann);
        Play("mouse -100 0\npress Mouse0\nrelease Mouse0\nstep 8");
        Assert.Equal("1", Points(0));
        Assert.True(Field<AudioSource>(me, "Hited").isPlaying);
        Assert.Equal(0, Saturation(me));

        Play("rpc 1 RequestToThrowItemServerRpc 1 5,1,0 1,0,0\nstep 4");
        Assert.Equal("1", Points(1));
        Assert.Equal(10, Saturation(me));
        Assert.Equal("Mask", Find("ChocolateVignette(Clone)").transform.parent.name);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>A pan picked with the right button held shows its icon; the next click throws it.</summary>
    [Fact]
    public void RightButtonPicksPanAndNextReleaseThrowsIt()
    {
        Round();
        Play("press Mouse1\npress S\nwait 0.6\nrelease S\nwait 0.5");
        Assert.Equal("30", Text("CupcakesTxt"));
        Assert.True(Find("PanImg").GetComponent<Image>().enabled);
        Play("release Mouse1");
        Assert.True(Find("PanImg").GetComponent<Image>().enabled);
        Play("press Mouse1\nrelease Mouse1");
        Assert.False(Find("PanImg").GetComponent<Image>().enabled);
        Assert.True(Shown("FlyingPan(Clone)"));
    }

    /// <summary>An obstacle bonus taken in passing is placed on release; a sneeze cloud pushes, a soap road follows.</summary>
    [Fact]
    public void ObstacleBonusIsPlacedAndObstaclesAct()
    {
        PlayerCtrl me = Round();
        Play("press W\nwait 0.6\nrelease W\nwait 1");
        Assert.True(Find("TurretImg").GetComponent<Image>().enabled);
        Play("press Mouse1\nrelease Mouse1");
        GameObject turret = Find("Turret(Clone)");
        Assert.Equal(6, Vector3.Distance(turret.transform.position, me.transform.position), 2);
        Assert.False(Find("TurretImg").GetComponent<Image>().enabled);

        Vector3 start = me.transform.position;
        Place(3, start.x + 2, start.z);
        Play("wait 0.2");
        Assert.True(me.transform.position.x < start.x - 3);
        Play("wait 1");

        GameObject soap = Place(4, me.transform.position.x, me.transform.position.z, me.transform);
        Play("press S\nwait 0.5\nrelease S\nwait 0.5");
        Assert.Equal(1 + (int)((soap.transform.position.z - me.transform.position.z) / 3), soap.transform.childCount);
    }

    /// <summary>Applejack wears the hat, which follows the head.</summary>
    [Fact]
    public void ApplejackHatFollowsHead()
    {
        PlayerCtrl me = Round(Applejack);
        Play("press W\nwait 0.3");
        Assert.True(me.HasPlayerTheHat());
        Assert.Equal(me.transform.GetChild(0).GetChild(0).GetChild(0).position, Find("ApplejackHat(Clone)").transform.position);
        Assert.True(me.transform.position.z > 1);
    }

    /// <summary>A player who walks into the void is put back on the safe point.</summary>
    [Fact]
    public void VoidPutsPlayerOnSafePoint()
    {
        PlayerCtrl me = Round();
        Play("press S\nwait 1.5\nrelease S");
        Assert.Equal(0, me.transform.position.x);
        Assert.InRange(me.transform.position.z, -22, -20);
    }

    /// <summary>A picked scene bonus is hidden for 10 s, then back; pans stop at 100 cupcakes and a full player leaves them.</summary>
    [Fact]
    public void SceneBonusReturnsAfterTenSecondsAndPanCapsAtHundred()
    {
        PlayerCtrl me = Round();
        me.TeleportPlayer(new Vector3(-21, 0, 12));
        Play("step 2");
        MeshRenderer pan = Find("Bonus0").GetComponent<MeshRenderer>();
        Assert.False(pan.enabled);
        Assert.False(pan.GetComponent<Collider>().enabled);
        Play("wait 9.9");
        Assert.Equal("50", Text("CupcakesTxt"));
        Play("wait 0.2");
        Assert.Equal("70", Text("CupcakesTxt"));
        Play("wait 20");
        Assert.Equal("100", Text("CupcakesTxt"));
        Play("wait 10");
        Assert.Equal("100", Text("CupcakesTxt"));
        Assert.True(pan.enabled);
    }

    /// <summary>Walking onto a spawner's pan adds 20 cupcakes and takes it; the spawner brings a new bonus TimeToWait after, once; another peer's delete by index works, a bad index is ignored.</summary>
    [Fact]
    public void SpawnerRespawnsOnceAfterTimeToWait()
    {
        Round();
        Play("press S\nwait 0.6\nrelease S\nwait 0.5");
        Assert.Equal("50", Text("CupcakesTxt"));
        Assert.False(Shown("SpawnedPan(Clone)"));
        Play("wait 4.3");
        Assert.False(Shown("SpawnedParasprite(Clone)"));
        Play("wait 0.4");
        Assert.True(Shown("SpawnedParasprite(Clone)"));
        Play("wait 6");
        Assert.Equal(1, Engine.Objects.Count(go => go != null && go.transform.position.x == 10 && go.name.StartsWith("Spawned")));
        BonusManager manager = Object.FindObjectOfType<BonusManager>();
        manager.DeleteBonusFromSpawner(5);
        manager.DeleteBonusFromSpawner(1);
        Play("step");
        Assert.False(Shown("SpawnedParasprite(Clone)"));
        Play("wait 5");
        Assert.Equal(1, Engine.Objects.Count(go => go != null && go.transform.position.x == 10 && go.name.StartsWith("Spawned")));
    }

    /// <summary>A turret placed by Ann shoots at the nearest other player in range, the host, not her, and breaks after 5 hits.</summary>
    [Fact]
    public void TurretAimsAtNearestOtherPlayerAndBreaksAfterFiveHits()
    {
        PlayerCtrl me = Round(Ann);
        Play("rpc 1 RequestToSpawnObstacleServerRpc 5 3,0,3 0 1");
        Turret turret = Find("Turret(Clone)").GetComponent<Turret>();
        GameObject shot = Find("Cupcake1");
        Assert.Equal((me.transform.position - turret.transform.position).normalized, shot.GetComponent<ItemBehaviour>().GetTargetDirection());
        shot.SetActive(false);
        Throw(-1, 3, 1, 4);
        Assert.False(Field<bool>(turret, "Broken"));
        Throw(-1, 3, 1);
        Assert.True(Field<bool>(turret, "Broken"));
        Assert.False(turret.GetComponentInChildren<MeshRenderer>().enabled);
    }

    /// <summary>The sixth hit within the hat's cooldown knocks it off (a pause resets the count); a player not puffed picks it up.</summary>
    [Fact]
    public void SixthHitWithinCooldownKnocksHatOff()
    {
        PlayerCtrl me = Round(Applejack);
        Throw(5, 0, 1, 3);
        Play("wait 4.1");
        Throw(5, 0, 1, 5);
        Assert.True(me.HasPlayerTheHat());
        Throw(5, 0, 1);
        Assert.False(me.HasPlayerTheHat());
        Assert.NotEqual(me.transform.position.x, Find("ApplejackHat(Clone)").transform.position.x);
        Play("press D\nwait 0.3\nrelease D\nwait 0.5\npress A\nwait 0.3\nrelease A\nwait 0.5");
        Assert.True(me.HasPlayerTheHat());
    }

    /// <summary>Saturation is clamped at 100, where the player puffs and takes no more hits; a carrot deflates it to 0.</summary>
    [Fact]
    public void SaturationClampsAndPuffsAtHundredAndCarrotDeflates()
    {
        PlayerCtrl me = Round();
        Throw(5, 0, 1, 5);
        Play("wait 1");
        Assert.Equal(48, Saturation(me));
        Throw(5, 0, 1, 6);
        Assert.Equal(100, Saturation(me));
        Play("step");
        Assert.True(me.isPlayerPuffed());
        Assert.True(Shown("PuffedPinkie(Clone)"));
        Assert.False(Shown("ChibiPinkie(Clone)"));
        Throw(5, 0, 1);
        Assert.Equal("11", Find("PlayersPointsTxt0").GetComponent<TMPro.TextMeshProUGUI>().text);
        Play("connect\nrpc 1 RequestToThrowItemServerRpc 1 5,1,0 1,0,0 Carrot\nstep 3");
        Assert.Equal(0, Saturation(me));
        Assert.False(me.isPlayerPuffed());
        Assert.True(Shown("ChibiPinkie(Clone)"));
    }

    /// <summary>A lone portal lets a player pass; with two, a player is sent 6 units behind the other; a carrot breaks a portal.</summary>
    [Fact]
    public void PortalTeleportsPlayersAndCarrotBreaksIt()
    {
        PlayerCtrl me = Round();
        Place(6, 9, 5);
        Play("press W\nwait 0.5\nrelease W\nwait 0.5");
        Assert.Equal(9, me.transform.position.x);
        Assert.True(me.transform.position.z > 7);
        GameObject other = Place(6, -9, 20);
        Play("press S\nwait 0.5");
        Assert.Equal(-9, me.transform.position.x);
        Assert.True(me.transform.position.z < 14);
        Play("release S");
        Play("connect\nrpc 1 RequestToThrowItemServerRpc 1 -12,1,20 1,0,0 Carrot\nstep 3");
        Assert.False(other.GetComponent<SpriteRenderer>().enabled);
        Assert.False(other.GetComponent<Collider>().enabled);
    }

    /// <summary>Ten cupcake hits deflate a pillow; a pillow placed in a wall breaks at once.</summary>
    [Fact]
    public void PillowDeflatesAfterTenHitsAndBreaksInWall()
    {
        Round();
        GameObject pillow = Place(2, 3, 0);
        Throw(6, 0, -1, 9);
        Assert.True(pillow.GetComponentInChildren<MeshRenderer>().enabled);
        Throw(6, 0, -1);
        Assert.False(pillow.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.False(Place(2, 0, 28).GetComponentInChildren<MeshRenderer>().enabled);
    }

    /// <summary>A parasprite cloud eats a flying cupcake and takes all cupcakes of a player walking in.</summary>
    [Fact]
    public void ParaspriteCloudTakesAllCupcakes()
    {
        Round();
        Place(7, 3, 0);
        Play("press Mouse0\nrelease Mouse0\nstep 3");
        Assert.Equal("29", Text("CupcakesTxt"));
        Assert.False(Shown("Cupcake0"));
        Play("press A\nwait 0.3");
        Assert.Equal("0", Text("CupcakesTxt"));
    }
}
