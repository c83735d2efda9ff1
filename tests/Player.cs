using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the host's commands, as a player would, and keeps what it printed.
static class Player
{
    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (var command in commands) if (!Host.Execute(command)) break;
        }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    public static string NewGame()
    {
        Host.Start();
        return Run("press MainMenu NewGame", "wait 0.02");
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;
    public static string Text(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
    public static bool Shown(string name) => GameObject.Find(name) != null;
}
