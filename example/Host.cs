/*
 * Turns one-line text commands into engine actions for a game run without a window. Start resets
 * the engine, registers the scenes, loads scene 0 and runs one frame. Because it resets first,
 * tests can call it again to begin a later run. Execute drops everything after '#', splits the
 * rest on spaces and dispatches on the first word; wait, key, drag and pinch advance the frame
 * loop, while press, click and pause act without running a frame. Screen builds a text snapshot of
 * what is visible. Engine.quit is the shared end flag: Execute returns false once any command has
 * set it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: starts the game, runs the frame loop and hands in the player's commands, one a line.
public class Host
{
    /// <summary>
    /// Panels that Screen reports as shown or hidden; Screen looks them up with
    /// Resources.FindObjectsOfTypeAll, so it finds inactive ones too.
    /// </summary>
    static readonly string[] shownOrHidden = { "ShopUI", "AntInfo", "Curtain", "MenuKeeper", "MessageKeeper", "MiniMap", "MiniCamera", "LoadingScreen" };

    public static void Start()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.RunFrame();
    }

    // Carries out one command; false once the game has ended.
    public static bool Execute(string line)
    {
        // For example, "wait 2 # let ants hatch" gives the words "wait" and "2"; repeated spaces
        // produce no empty words.
        var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank or comment-only line changes nothing and only reports whether the game is still
        // running.
        if (words.Length == 0) return !Engine.quit;
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The frame count is the seconds divided by the frame length, rounded: if
                    // Time.frame is 0.02, "wait 0.1" runs 5 frames. A value under half a frame
                    // runs none, and the loop stops early once quit is set.
                    for (int i = (int)Math.Round(Number(words[1]) / Time.frame); i > 0 && !Engine.quit; i--) Engine.RunFrame();
                    break;
                case "press":
                    // The third word is optional; when it is absent, Press receives null.
                    Press(words[1], words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "click":
                    var target = GameObject.Find(words[1]);
                    // OnMouseUp is sent only to an object that has an enabled Collider2D; an
                    // inactive or missing object is not found.
                    if (target && target.GetComponent<Collider2D>() is Collider2D c && c.enabled) Engine.SendMessage(target, "OnMouseUp");
                    else Console.WriteLine("nothing to click: " + words[1]);
                    break;
                case "key":
                    // An unknown key name makes Enum.Parse throw ArgumentException, which the
                    // catch below reports.
                    Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                    Engine.RunFrame();
                    break;
                case "drag":
                    // A drag is a single touch at the fixed point (640, 360) that carries the
                    // given delta for one frame.
                    Input.SetTouches(new Touch { position = new Vector2(640, 360), deltaPosition = new Vector2(Number(words[1]), Number(words[2])) });
                    Engine.RunFrame();
                    break;
                case "pinch":
                    // Two touches on one horizontal line move apart by d each. For "pinch 100", d
                    // is 50: the touches sit at x -10 and 1290 with deltas -50 and +50. A negative
                    // number brings them together.
                    float d = Number(words[1]) / 2;
                    Input.SetTouches(new Touch { position = new Vector2(40 - d, 360), deltaPosition = new Vector2(-d, 0) },
                                     new Touch { position = new Vector2(1240 + d, 360), deltaPosition = new Vector2(d, 0) });
                    Engine.RunFrame();
                    break;
                case "pause":
                    // Unlike the input commands, pause runs no frame; it only delivers the
                    // message.
                    Engine.SendToAll("OnApplicationPause", true);
                    break;
                case "screen":
                    Console.Write(Screen());
                    break;
                case "quit":
                    Engine.quit = true;
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException || e is ArgumentException)
        {
            // Missing words give IndexOutOfRangeException, and bad numbers give FormatException.
            // Argument conversion in Press can give InvalidCastException or FormatException, and
            // unknown key names give ArgumentException. Any other exception leaves Execute.
            Console.WriteLine("incomplete or wrong command: " + line);
        }
        return !Engine.quit;
    }

    /// <summary>
    /// Invariant culture makes "0.1" parse the same whatever the machine's locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Press(string objectName, string methodName, string arg)
    {
        var target = GameObject.Find(objectName);
        // Uses the first MonoBehaviour, in GetComponents order, that has a public instance method
        // of that name. If the object is not found, found stays default and its method is null.
        var found = target ? target.GetComponents<MonoBehaviour>()
            .Select(m => (m, method: m.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public)))
            .FirstOrDefault(p => p.method != null) : default;
        if (found.method == null)
        {
            Console.WriteLine("no button " + methodName + " on " + objectName);
            return;
        }
        var parameters = found.method.GetParameters();
        // Only the first parameter is filled. "press GameLogic TimeScaler 2" converts "2" to that
        // parameter's type. A missing argument is null, which Convert.ChangeType rejects for a
        // value-type parameter with InvalidCastException.
        var args = parameters.Length == 0 ? new object[0] : new[] { Convert.ChangeType(arg, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
        // Invoke wraps anything the game method throws. Only the inner exception is logged, and
        // the command still counts as done.
        try { found.method.Invoke(found.m, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    /// <summary>
    /// Joins names from the root down, giving paths such as LoadingScreen/BarHandler/Progress.
    /// </summary>
    static string Path(GameObject go) => go.transform.parent ? Path(go.transform.parent.gameObject) + "/" + go.name : go.name;

    // What the screen shows now.
    public static string Screen()
    {
        var s = new System.Text.StringBuilder();
        s.AppendLine($"scene {SceneManager.loadedScene}, time scale {Time.timeScale}");
        // FindObjectsOfType lists only active objects, so hidden texts and images are left out.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>()) s.AppendLine($"text {Path(t.gameObject)}: {t.text}");
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMesh>()) s.AppendLine($"text {Path(t.gameObject)}: {t.text}");
        foreach (var i in UnityEngine.Object.FindObjectsOfType<Image>()) s.AppendLine($"image {Path(i.gameObject)}: fill {i.fillAmount:F2}");
        // Splitting on activeInHierarchy puts a panel under hidden even when the panel itself is
        // active but one of its parents is not.
        var all = Resources.FindObjectsOfTypeAll<GameObject>().Where(g => shownOrHidden.Contains(g.name)).ToList();
        s.AppendLine("shown: " + string.Join(", ", all.Where(g => g.activeInHierarchy).Select(g => g.name)));
        s.AppendLine("hidden: " + string.Join(", ", all.Where(g => !g.activeInHierarchy).Select(g => g.name)));
        var camera = Camera.main;
        // The camera and weather lines appear only when those objects exist; creature counts
        // appear only in scene 1.
        if (camera) s.AppendLine($"camera {camera.transform.position} size {camera.orthographicSize:F2}");
        var weather = UnityEngine.Object.FindObjectOfType<WeatherController>();
        if (weather) s.AppendLine($"rain {weather.isRainig}, particles {weather.particle.GetComponent<ParticleSystem>().isPlaying}, curtain {weather.weatherCurtain.color}");
        var anthill = UnityEngine.Object.FindObjectOfType<Anthill>();
        if (anthill) s.AppendLine($"anthill {anthill.GetComponent<SpriteRenderer>().color}");
        if (SceneManager.loadedScene == 1)
            s.AppendLine($"workers {Count<Worker>()}, scouts {Count<Scout>()}, guardians {Count<Guardian>()}, underground workers {Count<UnderGroundWorker>()}, " +
                         $"spiders {Count<Spider>()}, strong spiders {Count<StrongSpider>()}, crabs {Count<Crab>()}, food {Count<Food>()}");
        return s.ToString();
    }

    static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;
}
