using System.Collections.Generic;
using TMPro;
using Unity.Multiplayer.Samples.Utilities.ClientAuthority;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The online game scene, loaded over the network by the host.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Builds the MainGame scene: level, bonuses, obstacles, camera, UI, and the CakePartyManager with its prefabs.
    /// </summary>
    private static void MainGame()
    {
        MakeWorld();
        Camera camera = Make("MainCamera", null, "MainCamera", typeof(Camera)).GetComponent<Camera>();
        camera.transform.position = new Vector3(0, 25, -25);

        GameObject cupcake = MakeCupcake();
        MakeObstacleManager(cupcake);
        List<GameObject> spawnerBonuses = MakeSpawnerBonuses();
        BonusManager bonusManager = Make("BonusManager", null, null, typeof(NetworkObject), typeof(BonusManager)).GetComponent<BonusManager>();
        Set(bonusManager, "AllBonuses", MakeSceneBonuses(new Vector3(-21, 0, 12), new Vector3(6, 0, 0)));
        Set(bonusManager, "AllSpawners", MakeBonusSpawner(0, new Vector3(-10, 0, -12), false, spawnerBonuses),
            MakeBonusSpawner(1, new Vector3(10, 0, -12), false, spawnerBonuses));

        MakeGameUI();

        CakePartyManager manager = Make("CakePartyManager", null, null, typeof(NetworkObject), typeof(CakePartyManager)).GetComponent<CakePartyManager>();
        Set(manager, "Cupcake", cupcake);
        Set(manager, "ChibiPrefabs", MakeModels("Chibi"));
        Set(manager, "PuffedPrefabs", MakeModels("Puffed"));
        Set(manager, "ApplejackHat", MakeHat(false));
        Set(manager, "PlayerPrefab", MakePlayer(cupcake));
    }

    /// <summary>
    /// The online player prefab: NetworkObject, ClientNetworkTransform, PlayerCtrl, Rigidbody, the puffed sphere
    /// (a disabled trigger) and the capsule, tag "Player", an Animator with the clips' events, child 0 the chibi
    /// model and child 1 the puffed model, and its sounds.
    /// </summary>
    private static GameObject MakePlayer(GameObject cupcake)
    {
        GameObject player = Make("Player", null, "Player", typeof(NetworkObject), typeof(ClientNetworkTransform), typeof(PlayerCtrl));
        FitPlayer(player, player.GetComponent<PlayerCtrl>(), cupcake, MakeThrownItems(), "Music");
        return Asset(player);
    }

    /// <summary>
    /// What both kinds of player carry: Rigidbody, the puffed sphere (a disabled trigger) and the capsule, an Animator
    /// with the clips' events, child 0 the chibi and child 1 the puffed model, the cupcake, the thrown items and the
    /// sounds (the shared ones and the given one).
    /// </summary>
    private static void FitPlayer(GameObject player, MonoBehaviour ctrl, GameObject cupcake, List<GameObject> thrownItems, string sound)
    {
        Rigidbody rig = AddKinematic(player);
        rig.drag = 5;
        rig.constraints = RigidbodyConstraints.FreezeRotation;
        AddSphere(player, 1.5f, true).enabled = false;
        player.AddComponent<CapsuleCollider>().radius = 1;
        BindPlayerAnimator(player.AddComponent<Animator>());

        Set(ctrl, "ChibiFull", MakeModel("Chibi", player.transform));
        GameObject puffed = MakeModel("Puffed", player.transform);
        puffed.SetActive(false);
        Set(ctrl, "PuffedFull", puffed);
        Set(ctrl, "Cupcake", cupcake);
        Set(ctrl, "Bonuses", thrownItems);
        foreach (string name in new[] { "Clop", "Roll", "Slide", "Throw", "ItemPicked", "PanPicked", "BlowingUp", "DeflateDown", "Hited", "Flatten", sound })
        {
            Set(ctrl, name, MakeSound(name, player.transform));
        }
    }

    /// <summary>
    /// Binds the player clips' events: puff, deflate and flatten (shared with the local player).
    /// </summary>
    public static void BindPlayerAnimator(Animator animator)
    {
        animator.BindEvents("isPuff", true, "PlaySoundBlowingUp", "ActiveObjectPuffedFull", "Puffed");
        animator.BindEvents("isDeflate", true, "PlaySoundDeflateDown", "Deflated", "ActiveObjectChibiFull");
        animator.BindEvents("isFlatten", true, "RemoveCollision", "AllowToMove", "FlattenAndStraightenUp");
    }

    /// <summary>
    /// An Image icon, shown or hidden.
    /// </summary>
    private static GameObject MakeIcon(string name, Transform parent, bool active = true)
    {
        GameObject go = Make(name, parent, null, typeof(Image));
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A row of six hidden character icons named after the characters.
    /// </summary>
    private static GameObject MakeCharacterIcons(string name, Transform parent)
    {
        GameObject row = Make(name, parent);
        foreach (string character in CharacterNames)
        {
            MakeIcon(character, row.transform, false);
        }
        return row;
    }

    /// <summary>
    /// The online UI (UICtrl): child 0 the StatusScreen with the vignette Mask, then the prepare, pause and end
    /// screens, every serialized field filled.
    /// </summary>
    private static void MakeGameUI()
    {
        UICtrl ui = Make("UI", null, null, typeof(UICtrl)).GetComponent<UICtrl>();
        Transform status = Make("StatusScreen", ui.transform).transform;
        Make("Mask", status);
        Set(ui, "StatusScreen", status.gameObject);
        Set(ui, "ChocolateVignette", MakeVignette());
        Set(ui, "ChocolateWaveRImg", Make("ChocolateWaveRImg", status, null, typeof(RawImage)).GetComponent<RawImage>());
        Text cupcakes = Make("CupcakesTxt", status, null, typeof(Text)).GetComponent<Text>();
        cupcakes.text = "30";
        Set(ui, "CupcakesTxt", cupcakes);
        Set(ui, "CountDown", MakeText("CountDown", status));
        Set(ui, "TimersArrow", Make("TimersArrow", Make("Clock", status).transform).transform);
        List<Image> bonusImages = new List<Image>();
        foreach (string tag in BonusTags)
        {
            Image image = MakeIcon(tag + "Img", status).GetComponent<Image>();
            image.enabled = false;
            bonusImages.Add(image);
        }
        Set(ui, "BonusesImg", bonusImages);
        MakeScoreboardAndSounds(ui, status, 6);

        MakePrepareScreen(ui);
        MakePauseAndEndScreens(ui, 6, false);
    }

    /// <summary>
    /// The scoreboard on the status screen (a slot a player: character icons, points) and the UI's sounds; for
    /// UICtrl and UICtrlLocal.
    /// </summary>
    private static void MakeScoreboardAndSounds(MonoBehaviour ui, Transform status, int slots)
    {
        List<GameObject> scoreIcons = new List<GameObject>();
        List<TextMeshProUGUI> scoreTexts = new List<TextMeshProUGUI>();
        for (int i = 0; i < slots; i++)
        {
            Transform slot = Make("ScoreSlot" + i, status).transform;
            slot.gameObject.SetActive(false);
            scoreIcons.Add(MakeCharacterIcons("CharactersInGameGO" + i, slot));
            scoreTexts.Add(MakeText("PlayersPointsTxt" + i, slot, "0"));
        }
        Set(ui, "CharactersInGameGO", scoreIcons);
        Set(ui, "PlayersPointsTxt", scoreTexts);
        foreach (string sound in new[] { "ButtonClick", "SliderSwipe", "Selected", "Winding", "EndWinding", "Ticking", "Ring" })
        {
            Set(ui, sound, MakeSound(sound, ui.transform));
        }
    }

    /// <summary>
    /// The PrepareScreen: ReadyBtn, the selectors, the six character buttons (their own label, read while hidden;
    /// child 1 the chosen mark; only the selected one shown) and portraits, the six player rows (a Button; number,
    /// name, ready mark) and TimeToPlaySl.
    /// </summary>
    private static void MakePrepareScreen(UICtrl ui)
    {
        Transform screen = Make("PrepareScreen", ui.transform).transform;
        Set(ui, "PrepareScreen", screen.gameObject);
        foreach (string name in new[] { "ReadyBtn", "SelectLeftBtn", "SelectRightBtn" })
        {
            Button button = MakeButton(name, screen);
            button.interactable = false;
            Set(ui, name, button);
        }
        List<Button> buttons = new List<Button>();
        List<GameObject> portraits = new List<GameObject>();
        for (int i = 0; i < 6; i++)
        {
            Button button = MakeButton(CharacterNames[i] + "Btn", screen);
            button.gameObject.AddComponent<TextMeshProUGUI>().text = "Выбрать";
            MakeIcon("Frame", button.transform);
            MakeIcon("ChosenMark", button.transform, false);
            button.gameObject.SetActive(i == 0);
            buttons.Add(button);
            portraits.Add(MakeIcon(CharacterNames[i] + "Portrait", screen, i == 0));
        }
        Set(ui, "CharactersBtns", buttons);
        Set(ui, "CharactersGO", portraits);
        List<GameObject> rows = new List<GameObject>();
        for (int i = 0; i < 6; i++)
        {
            Button row = MakeButton("PlayersGO" + i, screen);
            MakeText("Number", row.transform, (i + 1).ToString());
            MakeText("Name", row.transform);
            MakeIcon("ReadyMark", row.transform, false);
            row.gameObject.SetActive(false);
            rows.Add(row.gameObject);
        }
        Set(ui, "PlayersGO", rows);
        MakeTimeSlider(ui, screen);
    }

    /// <summary>
    /// TimeToPlaySl, set to one minute and hidden until the manager shows it, with a caption and a label; for UICtrl
    /// and UICtrlLocal.
    /// </summary>
    private static void MakeTimeSlider(MonoBehaviour ui, Transform parent)
    {
        Slider slider = Make("TimeToPlaySl", parent, null, typeof(Slider)).GetComponent<Slider>();
        slider.value = 1;
        MakeText("Caption", slider.transform, "Время игры");
        MakeText("Label", slider.transform, "1 минут");
        slider.gameObject.SetActive(false);
        Set(ui, "TimeToPlaySl", slider);
    }

    /// <summary>
    /// The PauseScreen (ToMainMenuBtn, ResetInGameBtn, shown online by the UI itself, MuteMusicBtn) and the EndScreen
    /// (a result slot a player: character icons, name, points, win mark; ResetBtn), both hidden; for UICtrl and
    /// UICtrlLocal.
    /// </summary>
    private static void MakePauseAndEndScreens(MonoBehaviour ui, int slots, bool resetInGameShown)
    {
        Transform pause = Make("PauseScreen", ui.transform).transform;
        Set(ui, "PauseScreen", pause.gameObject);
        Set(ui, "ToMainMenuBtn", MakeButton("ToMainMenuBtn", pause));
        Button resetInGame = MakeButton("ResetInGameBtn", pause);
        resetInGame.gameObject.SetActive(resetInGameShown);
        Set(ui, "ResetInGameBtn", resetInGame);
        Set(ui, "MuteMusicBtn", MakeButton("MuteMusicBtn", pause));
        pause.gameObject.SetActive(false);

        Transform end = Make("EndScreen", ui.transform).transform;
        Set(ui, "EndScreen", end.gameObject);
        List<GameObject> icons = new List<GameObject>();
        List<TextMeshProUGUI> names = new List<TextMeshProUGUI>();
        List<TextMeshProUGUI> points = new List<TextMeshProUGUI>();
        List<GameObject> wins = new List<GameObject>();
        for (int i = 0; i < slots; i++)
        {
            Transform slot = Make("EndSlot" + i, end).transform;
            icons.Add(MakeCharacterIcons("CharactersSlidersGO" + i, slot));
            names.Add(MakeText("PlayersNameTxt" + i, slot));
            points.Add(MakeText("PointsTxt" + i, slot));
            wins.Add(MakeIcon("WinsGO" + i, slot, false));
            slot.gameObject.SetActive(false);
        }
        Set(ui, "CharactersSlidersGO", icons);
        Set(ui, "PlayersNameTxt", names);
        Set(ui, "PointsTxt", points);
        Set(ui, "WinsGO", wins);
        Button reset = MakeButton("ResetBtn", end);
        reset.gameObject.SetActive(false);
        Set(ui, "ResetBtn", reset);
        end.gameObject.SetActive(false);
    }
}
