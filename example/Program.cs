using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part: registers the scenes, loads the first one, then runs one typed command a line
/// until the input ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "StartMenu");
        Engine.Step();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                string output = Commands.Execute(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is NullReferenceException)
            {
                // A mistyped command (an unknown object, key or number) is reported and the game goes on.
                Console.WriteLine(e.Message);
            }
        }
    }
}
