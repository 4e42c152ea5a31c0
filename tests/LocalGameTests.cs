using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalGameTests : SceneTest
{
    private const string Begin = "seed 1\nclick ResumeSettingsBtn\nclick TwilightBtn\nclick PlayerNBtn\nclick ApplejackBtn\nclick PlayerNBtn\nwait 3";

    private static string Hits(int count)
    {
        return "mouse -15 0" + string.Concat(Enumerable.Repeat("\npress Space\nrelease Space\nwait 0.2", count));
    }

    private static PlayerCtrlLocal Player(int n)
    {
        return Find("LocalPlayer" + n).GetComponent<PlayerCtrlLocal>();
    }

    private static CakePartyManagerLocal Manager()
    {
        return Find("CakePartyManagerLocal").GetComponent<CakePartyManagerLocal>();
    }

    private static string Tmp(string name)
    {
        return Find(name).GetComponent<TextMeshProUGUI>().text;
    }

    private static string Txt(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    private static Color Highlight(string character)
    {
        return Find(character + "Btn").transform.Find("Highlight").GetComponent<Image>().color;
    }

    private static Vector3 At(string name)
    {
        return Find(name).transform.position;
    }

    /// <summary>
    /// How far player 2 goes with DownArrow held for 0.3 s; UpArrow held as long then brings it back.
    /// </summary>
    private static float DownAndBack()
    {
        Vector3 from = At("LocalPlayer2");
        Play("press DownArrow\nwait 0.3\nrelease DownArrow");
        float moved = Vector3.Distance(from, At("LocalPlayer2"));
        Play("press UpArrow\nwait 0.3\nrelease UpArrow\nwait 1");
        return moved;
    }

    /// <summary>The time slider, the portraits for each player in turn (not player 1's for player 2), then the countdown and the round.</summary>
    [Fact]
    public void SettingsAndCharacterChoiceStartTheRound()
    {
        Load("MainGameLocal");
        Assert.Contains("Label: \"2 минут\"", Play("slide TimeToPlaySl 2\nshow"));
        Play("click ResumeSettingsBtn\nclick TwilightBtn");
        Assert.False(Shown("SettingsScreen"));
        Assert.True(Shown("PlayerNScreen"));
        Assert.NotEqual(Color.white, Highlight("Twilight"));
        Assert.False(Shown("Camera2"));

        Play("click PlayerNBtn\nclick TwilightBtn\nclick PlayerNBtn");
        Assert.True(Shown("Camera2"));
        Assert.Equal("Игрок 2", Tmp("PlayerNTxt"));
        Assert.Equal("Начать", Tmp("Label"));
        Assert.True(Shown("PrepareScreen"));

        Play("click ApplejackBtn");
        Assert.NotEqual(Color.white, Highlight("Applejack"));
        Play("click PlayerNBtn");
        Assert.False(Shown("PrepareScreen"));
        Assert.Equal("3", Tmp("CountDown"));
        Assert.Equal(new List<int> { 1, 3 }, Field<List<int>>(Manager(), "PlayersCharacters"));
        Play("wait 3.1");
        Assert.Equal("Начали!", Tmp("CountDown"));
        Assert.Equal(120, Field<int>(Manager(), "TimeLeft"));
        Assert.True(Shown("ApplejackHat(Clone)"));
    }

    /// <summary>Each player moves, aims and throws with its own keys, its HUD and camera follow it, the listener sits between the cameras; A+I+D turns player 2 where it moves.</summary>
    [Fact]
    public void TwoPlayersPlayWithTheirOwnKeysHudsAndCameras()
    {
        Load("MainGameLocal");
        Play(Begin + "\npress W\npress UpArrow\nwait 0.4\nrelease W\nrelease UpArrow\nwait 1");
        Assert.Equal(9, At("LocalPlayer1").x);
        Assert.Equal(3, At("LocalPlayer2").x);
        Assert.True(At("LocalPlayer1").z > 5 && At("LocalPlayer2").z > 5);
        Assert.True(Vector3.Distance(At("Camera1"), At("LocalPlayer1") + new Vector3(0, 25, -25)) < 0.1f);
        Assert.True(Vector3.Distance(At("Camera2"), At("LocalPlayer2") + new Vector3(0, 25, -25)) < 0.1f);
        Assert.Equal((At("Camera1") + At("Camera2")) / 2, At("AudioListener"));

        Play("mouse 9 40\npress Mouse0\nrelease Mouse0\npress Keypad4\npress Keypad0\nrelease Keypad0\nrelease Keypad4");
        Assert.Equal(0, Find("LocalPlayer1").transform.eulerAngles.y, 1);
        Assert.Equal(270, Find("LocalPlayer2").transform.eulerAngles.y, 1);
        Assert.Equal("29", Txt("CupcakesTxt1"));
        Assert.Equal("29", Txt("CupcakesTxt2"));

        Play("press A\npress I\npress D\nrelease A\nrelease I\nrelease D\npress DownArrow\nwait 0.1");
        Assert.Equal(180, Find("LocalPlayer2").transform.eulerAngles.y, 1);
        Assert.Equal(0, Debug.ErrorCount);
    }

    /// <summary>A hit scores for the thrower and fills the target's meter and vignette; a scene bonus is picked, used, and back after 5 s.</summary>
    [Fact]
    public void LocalHitsScoreAndBonusesArePickedUsedAndBack()
    {
        Load("MainGameLocal");
        Play(Begin + "\n" + Hits(1));
        Assert.Equal("1", Tmp("PlayersPointsTxt0"));
        Assert.Equal(10, Field<int>(Player(2), "Saturation"));
        Assert.Equal(1, Find("Player2").transform.Find("Mask").childCount);

        Play("press W\nwait 0.6\nrelease W");
        Collider bonus = Find("Bonus5").GetComponent<Collider>();
        Assert.True(Find("TurretImg1").GetComponent<Image>().enabled);
        Assert.False(bonus.enabled);
        Play("press LeftShift\nrelease LeftShift");
        Assert.True(Shown("Turret(Clone)"));
        Assert.False(Find("TurretImg1").GetComponent<Image>().enabled);
        Play("wait 4");
        Assert.False(bonus.enabled);
        Play("wait 1");
        Assert.True(bonus.enabled);
    }

    /// <summary>The end screen marks the winner; reset returns to the prepare screen with the choice cleared; the pause menu mutes the music and leaves for StartMenu.</summary>
    [Fact]
    public void EndScreenMarksTheWinnerAndResetClearsTheChoice()
    {
        Load("MainGameLocal");
        Play(Begin + "\n" + Hits(1) + "\nwait 61");
        Assert.True(Shown("EndScreen"));
        Assert.Equal("Игрок 1", Tmp("PlayersNameTxt0"));
        Assert.Equal("1", Tmp("PointsTxt0"));
        Assert.Equal("0", Tmp("PointsTxt1"));
        Assert.True(Shown("WinsGO0"));
        Assert.False(Shown("WinsGO1"));

        Play("click ResetBtn\nclick PlayerNBtn\nwait 1");
        Assert.False(Shown("EndScreen"));
        Assert.True(Shown("PrepareScreen"));
        Assert.Equal(Color.white, Highlight("Twilight"));
        Assert.Equal("0", Tmp("PlayersPointsTxt0"));
        Assert.Equal("", Tmp("CountDown"));

        AudioSource music = Field<AudioSource>(Manager(), "Music");
        Play("press Escape\nrelease Escape\nclick MuteMusicBtn");
        Assert.True(Shown("PauseScreen"));
        Assert.True(music.mute);
        Play("click ToMainMenuBtn\nstep");
        Assert.True(Shown("LocalBtn"));
        Assert.False(Shown("LocalPlayer1"));
    }

    /// <summary>The forced end stops the clock so no end screen follows.</summary>
    [Fact]
    public void ForcedEndStopsTheClock()
    {
        Load("MainGameLocal");
        Play(Begin + "\nwait 5\npress Escape\nrelease Escape\nclick ResetInGameBtn");
        Assert.False(Shown("PauseScreen"));
        Assert.True(Shown("PrepareScreen"));
        Assert.Equal(0, Field<int>(Manager(), "TimeLeft"));
        Play("wait 2");
        Assert.False(Shown("EndScreen"));
    }

    /// <summary>Hits fill the meter up to 100, not past it; at 100 the player puffs, rolls, moves slower, drops the hat and can't throw; a carrot deflates it to 0 and gives its speed back.</summary>
    [Fact]
    public void SaturationClampsAtAHundredPuffsAndDeflates()
    {
        Load("MainGameLocal");
        Play(Begin + "\n" + Hits(5) + "\nwait 4\n" + Hits(5) + "\nwait 5\n" + Hits(2));
        PlayerCtrlLocal target = Player(2);
        Assert.Equal(98, Field<int>(target, "Saturation"));
        Assert.True(target.HasPlayerTheHat());
        Play(Hits(1));
        Assert.Equal(100, Field<int>(target, "Saturation"));
        Assert.True(target.isPlayerPuffed());
        Assert.True(Field<GameObject>(target, "PuffedFull").activeSelf);
        Assert.False(Field<GameObject>(target, "ChibiFull").activeSelf);
        Assert.Equal(RigidbodyConstraints.None, target.GetComponent<Rigidbody>().constraints);
        float puffed = DownAndBack();
        Assert.False(target.HasPlayerTheHat());
        Assert.Null(Field<Transform>(Find("ApplejackHat(Clone)").GetComponent<HatOfApplejackLocal>(), "PlayerSpot"));

        Play("press Keypad0\nrelease Keypad0\nwait 2");
        Assert.Equal("30", Txt("CupcakesTxt2"));
        Assert.Equal(100, Field<int>(target, "Saturation"));

        Play("press LeftArrow\npress UpArrow\nwait 2.8\nrelease UpArrow\nwait 0.8\nrelease LeftArrow");
        Assert.Equal(0, Field<int>(target, "Saturation"));
        Assert.False(target.isPlayerPuffed());
        Assert.True(Field<GameObject>(target, "ChibiFull").activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezeRotation, target.GetComponent<Rigidbody>().constraints);
        Assert.True(DownAndBack() > 2 * puffed);
    }

    /// <summary>A pan adds 20 cupcakes up to 100, and at 100 it is left where it is.</summary>
    [Fact]
    public void PanRefillsUpToAHundredCupcakes()
    {
        Load("MainGameLocal");
        Play(Begin + "\npress LeftArrow\npress UpArrow\nwait 0.7\nrelease UpArrow\nwait 0.4\nrelease LeftArrow\nwait 1");
        Assert.Equal("50", Txt("CupcakesTxt2"));
        Play("wait 10");
        Assert.Equal("90", Txt("CupcakesTxt2"));
        Play("wait 5");
        Assert.Equal("100", Txt("CupcakesTxt2"));
        Play("wait 5");
        Assert.Equal(100, Field<int>(Player(2), "Cupcakes"));
        Assert.True(Find("Bonus0").GetComponent<Collider>().enabled);
    }

    /// <summary>The hat counts hits only within its cooldown: three, a pause, then five leave it on; the sixth knocks it off.</summary>
    [Fact]
    public void SixthHitWithinTheCooldownKnocksTheLocalHatOff()
    {
        Load("MainGameLocal");
        Play(Begin + "\n" + Hits(3) + "\nwait 4\n" + Hits(5));
        Assert.True(Player(2).HasPlayerTheHat());
        Play(Hits(1) + "\nwait 2");
        Assert.False(Player(2).HasPlayerTheHat());
        Assert.Null(Field<Transform>(Find("ApplejackHat(Clone)").GetComponent<HatOfApplejackLocal>(), "PlayerSpot"));
        Assert.NotEqual(At("LocalPlayer2"), At("ApplejackHat(Clone)"));
    }

    /// <summary>A local spawner's bonus, once taken, comes back at the spawner after TimeToWait (5 s), with no error.</summary>
    [Fact]
    public void LocalSpawnerRespawnsAfterTimeToWait()
    {
        Load("MainGameLocal");
        BonusSpawner spawner = Find("Spawner1").GetComponent<BonusSpawner>();
        Play(Begin + "\npress LeftShift\npress S\nwait 0.6\nrelease S\nrelease LeftShift");
        Assert.True(Find("PanImg1").GetComponent<Image>().enabled);
        Assert.Null(Field<AdditionalBonus>(spawner, "SpawnedBonus"));
        Play("wait 4");
        Assert.Null(Field<AdditionalBonus>(spawner, "SpawnedBonus"));
        Play("wait 1");
        Assert.True(Vector3.Distance(spawner.transform.position, Field<AdditionalBonus>(spawner, "SpawnedBonus").transform.position) < 0.1f);
        Assert.Equal(0, Debug.ErrorCount);
    }
}
