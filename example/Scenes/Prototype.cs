using System;
using Unity.Multiplayer.Samples.Utilities.ClientAuthority;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The prototype scene: players with PlayerTest, PlayerNetworkCtrl and ClientNetworkTransform.
    /// </summary>
    private static void Prototype()
    {
        BuildPrototype(0.5f, typeof(PlayerTest), typeof(PlayerNetworkCtrl), typeof(ClientNetworkTransform));
    }

    /// <summary>
    /// The second prototype scene: players with PlayerTest2 and PlayerNetworkTest.
    /// </summary>
    private static void Prototype2()
    {
        BuildPrototype(1f, typeof(PlayerTest2), typeof(PlayerNetworkTest));
    }

    /// <summary>
    /// Camera, ground, the LobbyTest UI, the apple prefab (trigger, kinematic until thrown) and a NetworkManager whose
    /// player prefab (Rigidbody, solid sphere, HealtTxt child) carries the given scripts at height y; the first script,
    /// PlayerTest or PlayerTest2, gets the apple and the HealtTxt.
    /// </summary>
    private static void BuildPrototype(float y, params Type[] playerScripts)
    {
        Make("MainCamera", null, "MainCamera", typeof(Camera)).transform.position = new Vector3(0, 11, -12);
        MakeMesh("Ground").layer = 8;

        GameObject canvas = Make("Canvas", null, null, typeof(NetworkObject), typeof(LobbyTest));
        LobbyTest lobby = canvas.GetComponent<LobbyTest>();
        Set(lobby, "AuthenticateBtn", MakeButton("AuthenticateBtn", canvas.transform));
        Set(lobby, "NameTxt", Make("NameTxt", canvas.transform).AddComponent<InputField>());
        foreach (string button in new[] { "CreateLobbyBtn", "JoinLobbyBtn" })
        {
            Button hidden = MakeButton(button, canvas.transform);
            hidden.gameObject.SetActive(false);
            Set(lobby, button, hidden);
        }

        GameObject apple = MakeMesh("Apple", null, "Apple", typeof(NetworkObject), typeof(AppleTest));
        apple.AddComponent<Rigidbody>().isKinematic = true;
        AddSphere(apple, 0.3f, true);

        GameObject player = MakeMesh("Player", null, "Player", typeof(NetworkObject));
        player.transform.position = Vector3.up * y;
        Rigidbody rig = player.AddComponent<Rigidbody>();
        rig.drag = 8;
        rig.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
        AddSphere(player, 0.5f, false);
        foreach (Type script in playerScripts)
        {
            player.AddComponent(script);
        }
        Text health = Make("HealtTxt", player.transform).AddComponent<Text>();
        health.text = "100";
        Component playerScript = player.GetComponent(playerScripts[0]);
        Set(playerScript, "Apple", Asset(apple));
        Set(playerScript, "HealtTxt", health);

        GameObject manager = Make("NetworkManager", null, null, typeof(NetworkManager), typeof(UnityTransport));
        manager.GetComponent<NetworkManager>().NetworkConfig.PlayerPrefab = Asset(player);
    }
}
