using System;
using System.Linq;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine and empty services, loads a scene the example builds and plays it
/// with the example's typed commands.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Engine.Reset();
        UnityServices.Reset();
        AuthenticationService.Reset();
        LobbyService.Reset();
        RelayService.Reset();
        UnityEngine.Random.InitState(1);
        Scenes.RegisterAll();
    }

    /// <summary>
    /// Loads a scene and runs its first frame.
    /// </summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    /// <summary>
    /// Runs typed commands, one a line, and returns what the last one printed.
    /// </summary>
    protected static string Play(string commands)
    {
        string output = "";
        foreach (string line in commands.Split('\n'))
        {
            output = Commands.Execute(line);
        }
        return output;
    }

    protected static GameObject Find(string name)
    {
        return Commands.Find(name);
    }

    protected static bool Shown(string name)
    {
        return Engine.Objects.Any(go => go != null && go.name == name && go.activeInHierarchy);
    }

    protected static T Field<T>(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (info != null)
            {
                return (T)info.GetValue(target);
            }
        }
        throw new ArgumentException(field);
    }
}
