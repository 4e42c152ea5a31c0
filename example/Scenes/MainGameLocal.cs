using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The split-screen scene, loaded by StartMenu's LocalBtn.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Builds the MainGameLocal scene: level, scene bonuses, local spawners, obstacles, player 1 with its camera, the
    /// player 2 prefab (player, second camera and the SplitScreenAListener, whose Start needs both cameras), the UI
    /// and the CakePartyManagerLocal with its prefabs.
    /// </summary>
    private static void MainGameLocal()
    {
        MakeWorld();
        GameObject cupcake = MakeCupcake();
        MakeObstacleManager(cupcake);
        BonusManagerLocal bonusManager = Make("BonusManagerLocal", null, null, typeof(BonusManagerLocal)).GetComponent<BonusManagerLocal>();
        Set(bonusManager, "AllBonuses", MakeSceneBonuses(new Vector3(-21, 0, 12), new Vector3(6, 0, 0)));
        List<GameObject> spawnerBonuses = MakeSpawnerBonuses();
        MakeBonusSpawner(0, new Vector3(-10, 0, -12), true, spawnerBonuses);
        MakeBonusSpawner(1, new Vector3(10, 0, -12), true, spawnerBonuses);

        List<GameObject> thrownItems = MakeThrownItems();
        MakeLocalPlayer("LocalPlayer1", true, cupcake, thrownItems, null);
        MakeCamera("Camera1", "MainCamera", null);
        GameObject secondPlayer = Make("Player2Rig");
        MakeLocalPlayer("LocalPlayer2", false, cupcake, thrownItems, secondPlayer.transform);
        MakeCamera("Camera2", null, secondPlayer.transform);
        Make("AudioListener", secondPlayer.transform, null, typeof(SplitScreenAListener));

        MakeLocalUI(Asset(secondPlayer));

        CakePartyManagerLocal manager = Make("CakePartyManagerLocal", null, null, typeof(CakePartyManagerLocal)).GetComponent<CakePartyManagerLocal>();
        Set(manager, "ChibiPrefabs", MakeModels("Chibi"));
        Set(manager, "PuffedPrefabs", MakeModels("Puffed"));
        Set(manager, "ApplejackHat", MakeHat(true));
        Set(manager, "Music", MakeSound("Music", manager.transform));
    }

    /// <summary>
    /// A camera 25 up and 25 behind the origin, as the players' follow offset.
    /// </summary>
    private static void MakeCamera(string name, string tag, Transform parent)
    {
        Make(name, parent, tag, typeof(Camera)).transform.position = new Vector3(0, 25, -25);
    }

    /// <summary>
    /// A local player: PlayerCtrlLocal, Rigidbody, the puffed sphere (a disabled trigger) and the capsule, tag
    /// "Player", an Animator with the clips' events, child 0 the chibi and child 1 the puffed model, its sounds.
    /// </summary>
    private static void MakeLocalPlayer(string name, bool first, GameObject cupcake, List<GameObject> thrownItems, Transform parent)
    {
        GameObject player = Make(name, parent, "Player", typeof(PlayerCtrlLocal));
        PlayerCtrlLocal ctrl = player.GetComponent<PlayerCtrlLocal>();
        Set(ctrl, "isFirstPlayer", first);
        FitPlayer(player, ctrl, cupcake, thrownItems, "Desaturate");
    }

    /// <summary>
    /// The local UI (UICtrlLocal): child 0 the StatusScreen with the two HUDs, the clock, the countdown and the
    /// scoreboard; then the prepare, pause and end screens, every serialized field filled.
    /// </summary>
    private static void MakeLocalUI(GameObject playerPrefab)
    {
        UICtrlLocal ui = Make("UI", null, null, typeof(UICtrlLocal)).GetComponent<UICtrlLocal>();
        Transform status = Make("StatusScreen", ui.transform).transform;
        MakeHud(ui, status, "1");
        MakeHud(ui, status, "2");
        Set(ui, "ChocolateVignette", MakeVignette());
        Set(ui, "PlayerPrefab", playerPrefab);
        Set(ui, "CountDown", MakeText("CountDown", status));
        Set(ui, "TimersArrow", Make("TimersArrow", Make("Clock", status).transform).transform);
        MakeScoreboardAndSounds(ui, status, 2);

        MakeLocalPrepareScreen(ui);
        MakePauseAndEndScreens(ui, 2, true);
    }

    /// <summary>
    /// Player n's HUD "Player" + n: the vignette Mask, ChocolateWaveRImg, CupcakesTxt and the eight hidden bonus
    /// icons (BonusesImg), named with the suffix n.
    /// </summary>
    private static void MakeHud(UICtrlLocal ui, Transform status, string n)
    {
        Transform hud = Make("Player" + n, status).transform;
        Make("Mask", hud);
        Set(ui, "ChocolateWaveRImg" + n, Make("ChocolateWaveRImg" + n, hud, null, typeof(RawImage)).GetComponent<RawImage>());
        Text cupcakes = Make("CupcakesTxt" + n, hud, null, typeof(Text)).GetComponent<Text>();
        cupcakes.text = "30";
        Set(ui, "CupcakesTxt" + n, cupcakes);
        List<Image> bonusImages = new List<Image>();
        foreach (string tag in BonusTags)
        {
            Image image = MakeIcon(tag + "Img" + n, hud).GetComponent<Image>();
            image.enabled = false;
            bonusImages.Add(image);
        }
        Set(ui, "BonusesImg" + n, bonusImages);
    }

    /// <summary>
    /// The PrepareScreen: the SettingsScreen (TimeToPlaySl, hidden until the manager shows it, with a caption and a
    /// label; ResumeSettingsBtn), the hidden PlayerNScreen (PlayerNTxt) and the six portraits CharactersImg (each a
    /// button with a highlight image, outside PlayerNScreen as the reset reads them with it hidden); then PlayerNBtn
    /// with its label, outside the PrepareScreen as the start reads its label with both hidden.
    /// </summary>
    private static void MakeLocalPrepareScreen(UICtrlLocal ui)
    {
        Transform screen = Make("PrepareScreen", ui.transform).transform;
        Set(ui, "PrepareScreen", screen.gameObject);
        Transform settings = Make("SettingsScreen", screen).transform;
        Set(ui, "SettingsScreen", settings.gameObject);
        MakeTimeSlider(ui, settings);
        Set(ui, "ResumeSettingsBtn", MakeButton("ResumeSettingsBtn", settings));

        Transform players = Make("PlayerNScreen", screen).transform;
        Set(ui, "PlayerNScreen", players.gameObject);
        Set(ui, "PlayerNTxt", MakeText("PlayerNTxt", players, "Игрок 1"));
        players.gameObject.SetActive(false);
        List<Image> portraits = new List<Image>();
        foreach (string character in CharacterNames)
        {
            Button portrait = MakeButton(character + "Btn", screen);
            MakeIcon("Highlight", portrait.transform);
            portraits.Add(portrait.gameObject.AddComponent<Image>());
        }
        Set(ui, "CharactersImg", portraits);
        Button next = MakeButton("PlayerNBtn", ui.transform);
        MakeText("Label", next.transform, "Продолжить");
        Set(ui, "PlayerNBtn", next);
    }
}
