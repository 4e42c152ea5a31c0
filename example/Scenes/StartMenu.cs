using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The start menu: StartMenuUI with its buttons, fields, screens and errors, and the NetworkManager,
    /// which stays across loads, so it is made only when none is left.
    /// </summary>
    private static void StartMenu()
    {
        if (Object.FindObjectOfType<NetworkManager>() == null)
        {
            Make("NetworkManager", null, null, typeof(NetworkManager), typeof(UnityTransport));
        }
        GameObject canvas = Make("Canvas", null, null, typeof(NetworkObject), typeof(StartMenuUI));
        StartMenuUI ui = canvas.GetComponent<StartMenuUI>();
        Transform root = canvas.transform;
        Set(ui, "ButtonClick", MakeSound("ButtonClick", root));
        Set(ui, "Selected", MakeSound("Selected", root));
        foreach (string button in new[] { "LocalBtn", "NetBtn", "ReloadBtn", "CreateLobbyBtn", "CreatePrivateLobbyBtn", "JoinLobbyBtn", "JoinPrivateLobbyBtn" })
        {
            Set(ui, button, MakeButton(button, root));
        }
        Set(ui, "NameIF", MakeField("NameIF", root));
        Set(ui, "JoinCodeIF", MakeField("JoinCodeIF", root));
        Set(ui, "LoadScreen", Hidden(Make("LoadScreen", root)));
        Set(ui, "ErrorMessage", Hidden(MakeText("ErrorMessage", root, "Wrong lobby code").gameObject));
        Set(ui, "ErrorNoLobby", Hidden(MakeText("ErrorNoLobby", root, "No open lobby").gameObject));
        Set(ui, "ErrorNet", Hidden(MakeText("ErrorNet", root, "Network error").gameObject));

        GameObject privateScreen = Hidden(Make("CreatePrivateLobbyScreen", root));
        Set(ui, "CreatePrivateLobbyScreen", privateScreen);
        Set(ui, "JoinCodeTxt", MakeField("JoinCodeTxt", privateScreen.transform));
        Set(ui, "CoppyBtn", MakeButton("CoppyBtn", privateScreen.transform));
        Set(ui, "StartGameBtn", MakeButton("StartGameBtn", privateScreen.transform));
    }

    /// <summary>
    /// A TextMeshPro input field.
    /// </summary>
    private static TMP_InputField MakeField(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<TMP_InputField>();
    }

    /// <summary>
    /// Deactivates the object (hidden until a script shows it) and returns it.
    /// </summary>
    private static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }
}
