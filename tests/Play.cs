using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;

/// <summary>
/// Plays the game through the host: the script's lines are the host's commands, and the code
/// between them runs after the command before it, with that command's output in Out.
/// </summary>
public sealed class Play : TextReader
{
    readonly StringWriter output = new StringWriter();
    IEnumerator<string> script;
    int mark;

    /// <summary>What the last command printed.</summary>
    public string Out { get; private set; } = "";

    /// <summary>Everything printed so far.</summary>
    public string All { get { return output.ToString(); } }

    /// <summary>Whether the host read the steps to their end, where it quits by itself, rather than
    /// stopping at the game's own quit.</summary>
    public bool ReadToEnd { get; private set; }

    /// <summary>Starts the game behind the Steam check, as a test may, unless owned is false.</summary>
    public static Play Run(Func<Play, IEnumerable<string>> steps, bool owned = true)
    {
        Play play = new Play();
        SteamStandIn.AppOwned = owned;
        UnityEngine.Random.InitState(7);
        Console.SetOut(play.output);
        play.script = steps(play).GetEnumerator();
        Program.Run(play);
        return play;
    }

    public override string ReadLine()
    {
        string all = output.ToString();
        Out = all.Substring(mark);
        mark = all.Length;
        ReadToEnd = !script.MoveNext();
        return ReadToEnd ? null : script.Current;
    }

    /// <summary>The text of an object in the last show, or null when it is not shown.</summary>
    public string Text(string name)
    {
        string line = Lines().FirstOrDefault(l => l.StartsWith(name + ": "));
        return line?.Substring(name.Length + 2);
    }

    public bool Shows(string name)
    {
        return Lines().Any(l => l.StartsWith(name + ": ") || l.StartsWith(name + " @ "));
    }

    /// <summary>Where a target is on screen in the last show, as the host's mouse command takes it.</summary>
    public string At(string name)
    {
        string line = Lines().First(l => l.StartsWith(name + " @ "));
        return line.Substring(name.Length + 3).Replace(',', ' ');
    }

    /// <summary>The first active object of that name, in hierarchy order.</summary>
    public static GameObject Find(string name)
    {
        Stack<Transform> open = new Stack<Transform>(UnityStandIn.RootObjects.Reverse().Select(o => o.transform));
        while (open.Count > 0)
        {
            Transform t = open.Pop();
            if (!t.gameObject.activeInHierarchy) continue;
            if (t.name == name) return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) open.Push(t.GetChild(i));
        }
        return null;
    }

    public static T Get<T>(string name)
    {
        return Find(name).GetComponent<T>();
    }

    /// <summary>From a first start to the main panel: the splash ends, English is chosen.</summary>
    public static readonly string[] ToMainPanel = { "frames 2", "send SplashPanel onFinishAnimation", "frames 2", "click SelectLanguageButton", "frames 2" };

    /// <summary>From a later start, the language chosen before, to the main panel.</summary>
    public static readonly string[] AgainToMainPanel = { "frames 2", "send SplashPanel onFinishAnimation", "frames 2" };

    /// <summary>The first target in view in the last show whose name starts so.</summary>
    public string Seen(string prefix)
    {
        string line = Lines().FirstOrDefault(l => l.StartsWith(prefix) && l.Contains(" @ "));
        return line?.Substring(0, line.IndexOf(" @ "));
    }

    /// <summary>The object behind a target seen in the last show.</summary>
    public GameObject SeenObject(string prefix)
    {
        string name = Seen(prefix);
        return UnityEngine.Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None)
            .Where(c => c.enabled && c.name == name)
            .Select(c => c.gameObject)
            .First(o =>
            {
                Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
                return At(name) == (int)Mathf.Round(p.x) + " " + (int)Mathf.Round(p.y);
            });
    }

    /// <summary>Shows, then runs half-seconds until a target so named is in view, for at most the
    /// given seconds.</summary>
    public IEnumerable<string> WaitFor(string prefix, int seconds)
    {
        for (int i = 0; i < seconds * 2; i++)
        {
            yield return "show";
            if (Seen(prefix) != null) yield break;
            yield return "frames 30";
        }
        yield return "show";
    }

    /// <summary>Shows, moves the mouse onto a target in view and shoots it with a left click.</summary>
    public IEnumerable<string> ShootAt(string prefix)
    {
        yield return "show";
        string name = Seen(prefix);
        Xunit.Assert.True(name != null, prefix + " is not in view");
        yield return "mouse " + At(name);
        foreach (string s in Click(0)) yield return s;
    }

    /// <summary>From the main panel, a round of the original that ends with the points given, back to
    /// the menu.</summary>
    public static IEnumerable<string> ARound(int points)
    {
        yield return "click PlayEntry";
        yield return "click PlayEntry";
        yield return "frames 2";
        LevelManagerScript.Instance.AddPoints(points);
        yield return "frames 5400";
        yield return "frames 3";
        yield return "click FinishMainMenuButton";
        yield return "frames 3";
    }

    /// <summary>Aims at the object, once it is in view away from the edges, and shoots until hit
    /// says it was hit, reloading when the magazine runs low; something in front of it may take a
    /// shot.</summary>
    public static IEnumerable<string> Hit(GameObject target, Func<bool> hit)
    {
        for (int i = 0; i < 60 && !hit(); i++)
        {
            if (Find("Bullet2") == null)
            {
                yield return "press Reload";
                yield return "frames 2";
            }
            Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
            if (p.x < 200 || p.x > 1720 || p.y < 0 || p.y > 1080)
            {
                yield return "frames 10";
                continue;
            }
            yield return "mouse " + (int)p.x + " " + (int)p.y;
            foreach (string s in Click(0)) yield return s;
        }
        Xunit.Assert.True(hit(), target.name + " was not hit");
    }

    public static IEnumerable<string> Click(int button)
    {
        yield return "frames 1";
        yield return "mousedown " + button;
        yield return "frames 1";
        yield return "mouseup " + button;
        yield return "frames 1";
    }

    public string[] Lines()
    {
        return Out.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
    }
}
