/*
 * Helpers that play the game only through Host and read the result from the scene. Run redirects
 * Console.Out so it can return what the commands printed. NewGame restarts the engine with random
 * seed 7 and enters the game scene. WaitUntil polls one short wait at a time. DropFood and LetOut
 * create objects from the game's own prefabs and spawners. Parallel runs are turned off because
 * all tests share the static engine state and Console.Out.
 */
using System;
using System.IO;
using System.Linq;
using Object = UnityEngine.Object;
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
            // Stops at the first command after which the game has ended.
            foreach (var command in commands) if (!Host.Execute(command)) break;
        }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    public static string NewGame()
    {
        Host.Start();
        // The seed is set after Start and before New Game, so every test sees the same random
        // sequence.
        UnityEngine.Random.InitState(7);
        // One 0.02 s wait lets the game scene finish loading.
        return Run("press MainMenu NewGame", "wait 0.02");
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;
    public static string Text(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
    public static bool Shown(string name) => GameObject.Find(name) != null;
    public static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, a.y), new Vector3(b.x, b.y));
}

static class Colony
{
    // Runs frames until the condition holds; false if it didn't within the given seconds.
    public static bool WaitUntil(System.Func<bool> condition, float seconds)
    {
        // With a frame of 0.02 s, a 1 s limit gives up to 50 checks, one wait between each, plus
        // the final check after the loop.
        for (int frame = 0; frame < seconds / Time.frame; frame++)
        {
            if (condition()) return true;
            Player.Run("wait 0.02");
        }
        return condition();
    }

    // Food appears where the game's own generator would put it.
    public static Food DropFood(Vector3 at)
    {
        var session = Player.Find<MainSession>();
        // Uses the first food prefab, forces z to -2 and parents the food under foodParent.
        return Object.Instantiate(session.foodList[0], new Vector3(at.x, at.y, -2), Quaternion.identity, session.foodParent).GetComponent<Food>();
    }
}

static class Enemies
{
    // An enemy comes out where the game's own spawners would let it out.
    public static T LetOut<T>(Vector3 at, int spawnId = 0) where T : BasicEnemy
    {
        // First throws if no enemy base has that spawnId.
        var home = Object.FindObjectsOfType<EnemyBase>().First(b => b.spawnId == spawnId);
        var environment = Player.Find<Environment>();
        GameObject prefab = typeof(T) == typeof(Crab) ? environment.crab : typeof(T) == typeof(StrongSpider) ? home.strongEnemy : home.enemy;
        // The spawner is told about the new spider or crab before the object is created.
        if (typeof(T) == typeof(Crab)) environment.AddCrab(); else home.AddSpider();
        return Object.Instantiate(prefab, at, Quaternion.identity, typeof(T) == typeof(Crab) ? environment.transform : home.transform).GetComponentInChildren<T>();
    }

    public static HealthBar Bar(Component creature) =>
        Resources.FindObjectsOfTypeAll<HealthBar>().FirstOrDefault(b => ReferenceEquals(b.objectToFollow, creature.transform));
}
