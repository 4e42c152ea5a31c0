using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's typed input: each command feeds the stand-in engine, then runs the frames it takes.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Runs one command line and returns what it prints (empty for most).
    /// </summary>
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return "";
        }

        string arg = words.Length > 1 ? words[1] : "";
        string rest = words.Length > 2 ? words[2] : "";
        switch (words[0])
        {
            case "click":
                Find(arg).GetComponent<Button>().Click();
                break;
            case "type":
                GameObject field = Find(arg);
                if (field.TryGetComponent(out TMP_InputField tmpField))
                {
                    tmpField.text = rest;
                }
                else
                {
                    field.GetComponent<InputField>().text = rest;
                }
                break;
            case "slide":
                Find(arg).GetComponent<Slider>().value = Number(rest);
                break;
            case "press":
            case "release":
                SetInput(arg, words[0] == "press");
                break;
            case "axis":
                // The axis name may hold a space ("Mouse X"); the value is the last word.
                string axis = arg + " " + rest;
                int cut = axis.LastIndexOf(' ');
                Input.SetAxis(axis.Substring(0, cut), Number(axis.Substring(cut + 1)));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(arg), Number(rest), 0);
                break;
            case "wait":
                Engine.Run(Number(arg));
                return "";
            case "step":
                for (int i = arg.Length > 0 ? int.Parse(arg) : 1; i > 1; i--)
                {
                    Engine.Step();
                }
                break;
            case "connect":
                Engine.Step();
                return "client " + NetworkManager.Singleton.AddRemoteClient();
            case "disconnect":
                NetworkManager.Singleton.DisconnectClient(ulong.Parse(arg));
                break;
            case "rpc":
                string refused = Request(ulong.Parse(arg), rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                if (refused != null)
                {
                    return refused;
                }
                break;
            case "seed":
                UnityEngine.Random.InitState(int.Parse(arg));
                return "";
            case "show":
                return Show();
            case "where":
                Transform target = Find(arg).transform;
                return arg + " at " + target.position + " facing " + target.eulerAngles.y.ToString("0", CultureInfo.InvariantCulture);
            default:
                return "unknown command: " + words[0];
        }

        Engine.Step();
        return "";
    }

    /// <summary>
    /// The active object of that name; the newest one where several share it.
    /// </summary>
    public static GameObject Find(string name)
    {
        GameObject found = Engine.Objects.LastOrDefault(go => go != null && go.activeInHierarchy && go.name == name);
        if (found == null)
        {
            throw new ArgumentException("no active object named " + name);
        }
        return found;
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Delivers a remote client's ServerRpc to the host, as that client's own scripts would send it: the method of
    /// that name whose parameters take the words, on the client's player object, else on the scene's NetworkBehaviour
    /// that has it. Returns why Netcode would refuse it (the object isn't the client's own), else null.
    /// </summary>
    private static string Request(ulong client, string[] words)
    {
        if (words.Length == 0 || !NetworkManager.Singleton.ConnectedClients.TryGetValue(client, out NetworkClient connected) || client == NetworkManager.ServerClientId)
        {
            throw new ArgumentException("rpc takes a connected remote client and a ServerRpc");
        }

        NetworkObject player = connected.PlayerObject;
        foreach (NetworkBehaviour receiver in player.GetComponents<NetworkBehaviour>().Concat(UnityEngine.Object.FindObjectsOfType<NetworkBehaviour>()))
        {
            foreach (MethodInfo method in receiver.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ServerRpcAttribute rpc = method.GetCustomAttribute<ServerRpcAttribute>();
                object[] values = rpc != null && method.Name == words[0] ? Arguments(method.GetParameters(), words, player) : null;
                if (values == null)
                {
                    continue;
                }
                if (rpc.RequireOwnership && receiver.OwnerClientId != client)
                {
                    return "only the owner may call " + method.Name;
                }
                method.Invoke(receiver, BindingFlags.DoNotWrapExceptions, null, values, null);
                return null;
            }
        }
        throw new ArgumentException("no ServerRpc " + words[0] + " takes those arguments");
    }

    /// <summary>
    /// The words after the method's name as its parameters (numbers, text, true/false, enum names, vectors as x,y,z,
    /// and "me" for the client's own player object); defaults fill the rest. Null if they don't fit.
    /// </summary>
    private static object[] Arguments(ParameterInfo[] parameters, string[] words, NetworkObject player)
    {
        if (words.Length - 1 > parameters.Length)
        {
            return null;
        }

        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            string word = i + 1 < words.Length ? words[i + 1] : null;
            string[] xyz = word?.Split(',');
            values[i] = word == null ? (parameters[i].HasDefaultValue ? Type.Missing : null)
                : type == typeof(NetworkObjectReference) ? (word == "me" ? (object)new NetworkObjectReference(player) : null)
                : type == typeof(string) ? word
                : type == typeof(bool) ? (bool.TryParse(word, out bool flag) ? flag : null)
                : type.IsEnum ? (Enum.TryParse(type, word, out object choice) ? choice : null)
                : type == typeof(Vector3) ? (xyz.Length == 3 && xyz.All(IsNumber) ? new Vector3(Number(xyz[0]), Number(xyz[1]), Number(xyz[2])) : null)
                : type.IsPrimitive && IsNumber(word) ? Convert.ChangeType(Number(word), type) : null;
            if (values[i] == null)
            {
                return null;
            }
        }
        return values;
    }

    private static bool IsNumber(string text)
    {
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
    }

    private static void SetInput(string key, bool down)
    {
        if (key.StartsWith("Mouse"))
        {
            Input.SetMouseButton(int.Parse(key.Substring(5)), down);
        }
        else if (key.StartsWith("Fire"))
        {
            Input.SetButton(key, down);
        }
        else
        {
            Input.SetKey(Enum.Parse<KeyCode>(key), down);
        }
    }

    /// <summary>
    /// The screen as text: every active object that shows a text, a button, a field, a slider or an icon.
    /// </summary>
    private static string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject go in Engine.Objects.Where(go => go != null && go.activeInHierarchy))
        {
            string shown = go.TryGetComponent(out TextMeshProUGUI tmp) ? "\"" + tmp.text + "\""
                : go.TryGetComponent(out Text text) ? "\"" + text.text + "\""
                : go.TryGetComponent(out TMP_InputField tmpField) ? "field \"" + tmpField.text + "\""
                : go.TryGetComponent(out InputField field) ? "field \"" + field.text + "\""
                : go.TryGetComponent(out Slider slider) ? "slider " + slider.value
                : go.TryGetComponent(out Button button) ? "button"
                : go.TryGetComponent(out Image image) && image.enabled ? "icon"
                : go.name.EndsWith("Screen") ? "screen"
                : null;
            if (shown != null)
            {
                screen.AppendLine(go.name + ": " + shown);
            }
        }
        return screen.ToString().TrimEnd();
    }
}
