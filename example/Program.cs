/*
 * Replays a text script against the game. Run invokes every static method marked
 * RuntimeInitializeOnLoadMethod in the game's assembly, loads MainMenuScene and advances one
 * frame, then hands each non-blank line that isn't a # comment to Execute. Commands only change
 * state held by UnityStandIn, RewiredStandIn or scene objects; the game reacts once a later
 * "frames" line advances time. Find, Click and Drag walk the active hierarchy and call UI event
 * interfaces directly, and Show prints what a player would see.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Rewired;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for the game: starts it, runs frames of 1/60 s on a 1920x1080 screen
/// and turns the commands read, one per line, into input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Run(Console.In);
    }

    public static void Run(TextReader commands)
    {
        foreach (Type type in typeof(GameManagerScript).Assembly.GetTypes())
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // These methods are invoked with no arguments, so one that takes parameters makes
                // Invoke throw. They all run before the first scene is loaded.
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) method.Invoke(null, null);
            }
        }
        SceneManager.LoadScene("MainMenuScene");
        // One frame runs before any command is read, so the first command meets the menu scene
        // after its first frame.
        NextFrame();

        string line;
        // Stops at the end of input or as soon as the game has asked to quit, so lines after a
        // quit are never read.
        while (!UnityStandIn.QuitRequested && (line = commands.ReadLine()) != null)
        {
            // Runs of spaces collapse, so "mouse  10 20" gives three words. A line of only spaces
            // gives none and is skipped, as is any line whose first word starts with #.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            try
            {
                Execute(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("[host] cannot run '" + line + "': " + e.Message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        // The end of the input is the player closing the game.
        Application.Quit();
    }

    static void NextFrame()
    {
        RewiredStandIn.BeginFrame();
        // Rewired values are latched before the frame runs, so a GetButtonDown during this frame
        // compares against the values from the previous BeginFrame.
        UnityStandIn.Frame();
    }

    static float Number(string word)
    {
        // The invariant culture keeps "0.5" a half on any machine. A comma is read as a thousands
        // separator, so "0,5" parses as 5.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Execute(string[] w)
    {
        switch (w[0])
        {
            case "frames":
                // "frames 30" advances thirty frames, half a second of game time. A count of zero
                // or less does nothing, and a quit part-way through stops early.
                for (int i = int.Parse(w[1]); i > 0 && !UnityStandIn.QuitRequested; i--) NextFrame();
                break;
            case "load":
                SceneManager.LoadScene(w[1]);
                break;
            case "mouse":
                UnityStandIn.SetMousePosition(Number(w[1]), Number(w[2]));
                break;
            case "mousedown":
            case "mouseup":
                // Both words share this path; only the command word decides between pressed and
                // released.
                UnityStandIn.SetMouseButton(int.Parse(w[1]), w[0] == "mousedown");
                break;
            case "press":
                // Press holds the action for exactly the next frame, while axis keeps its value
                // until another axis line changes it.
                RewiredStandIn.Press(w[1]);
                break;
            case "axis":
                RewiredStandIn.SetAxis(w[1], Number(w[2]));
                break;
            case "touch":
                // The phase name is matched ignoring case, so "began" gives TouchPhase.Began. An
                // unknown name throws ArgumentException, which is reported.
                if (w[1] == "off") UnityStandIn.ClearTouch();
                else UnityStandIn.SetTouch(Number(w[1]), Number(w[2]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[3], true));
                break;
            case "click":
                // Find sees only objects active in the hierarchy and takes the first match in
                // hierarchy order when several share a name.
                Click(Find(w[1]));
                break;
            case "drag":
                Drag(Find(w[1]), new Vector2(Number(w[2]), Number(w[3])), new Vector2(Number(w[4]), Number(w[5])));
                break;
            case "select":
                EventSystem.current.SetSelectedGameObject(Find(w[1]));
                break;
            case "slider":
                // Slider.value clamps to the slider's range and fires onValueChanged, as a
                // player's drag would.
                Find(w[1]).GetComponent<Slider>().value = Number(w[2]);
                break;
            case "toggle":
                // Any word other than "on" turns the toggle off.
                Find(w[1]).GetComponent<Toggle>().isOn = w[2] == "on";
                break;
            case "scroll":
                // 0 is the bottom of the content and 1 the top.
                Find(w[1]).GetComponent<ScrollRect>().verticalNormalizedPosition = Number(w[2]);
                break;
            case "send":
                // SendMessage calls the named method on every component of the object, private
                // methods included. This lets the script reach methods otherwise called only by
                // animation events.
                Find(w[1]).SendMessage(w[2]);
                break;
            case "offline":
            case "online":
                UnityStandIn.InternetReachability = w[0] == "offline" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "disconnect":
                RewiredStandIn.DisconnectController();
                break;
            case "overlay":
                SteamFriends.ActivateGameOverlay("");
                break;
            case "show":
                Show();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("[host] unknown command: " + w[0]);
                break;
        }
    }

    /// <summary>Active objects in hierarchy order, the kept ones included.</summary>
    static IEnumerable<GameObject> Objects()
    {
        // Roots are pushed in reverse and children last to first, so the traversal is depth-first
        // in hierarchy order. For example, roots A and B, where A has children A1 and A2, yield A,
        // A1, A2, B.
        Stack<Transform> open = new Stack<Transform>(UnityStandIn.RootObjects.Reverse().Select(g => g.transform));
        while (open.Count > 0)
        {
            Transform t = open.Pop();
            // An inactive object's children are never pushed, so its whole subtree is skipped.
            if (!t.gameObject.activeInHierarchy) continue;
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) open.Push(t.GetChild(i));
        }
    }

    static GameObject Find(string name)
    {
        // Names must match exactly, including case.
        GameObject found = Objects().FirstOrDefault(g => g.name == name);
        if (found == null) throw new ArgumentException("no active object named " + name);
        return found;
    }

    /// <summary>The event goes to the nearest object, from this one up, that handles it.</summary>
    static void Send<T>(GameObject target, Action<T> call)
    {
        // If the target has no handler of type T, its parent is tried, then the parent's parent,
        // and so on. Every handler on the first object that has any is called. If none exists up
        // to the root, nothing happens. A click on a label inside a button therefore reaches the
        // button.
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            T[] handlers = t.GetComponents<T>();
            if (handlers.Length == 0) continue;
            foreach (T h in handlers) call(h);
            return;
        }
    }

    static PointerEventData Pointer(Vector2 position)
    {
        return new PointerEventData(EventSystem.current) { position = position };
    }

    static void Click(GameObject target)
    {
        // The pointer position is the object's transform position, used unchanged as screen
        // coordinates.
        PointerEventData data = Pointer(target.transform.position);
        // Down, up and click are each dispatched separately, so a different ancestor may receive
        // each one.
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
    }

    static void Drag(GameObject target, Vector2 from, Vector2 to)
    {
        // Each call builds a fresh PointerEventData, so nothing a handler writes into one event is
        // seen by the next. OnDrag jumps straight to the end point, with no positions in between.
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(Pointer(from)));
        Send<IBeginDragHandler>(target, h => h.OnBeginDrag(Pointer(from)));
        Send<IDragHandler>(target, h => h.OnDrag(Pointer(to)));
        Send<IEndDragHandler>(target, h => h.OnEndDrag(Pointer(to)));
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(Pointer(to)));
    }

    /// <summary>What a player would see: the state, the texts, and the targets in view.</summary>
    static void Show()
    {
        // This throws if GameManagerScript.Instance is null; Run then logs the exception.
        // Time.timeScale is printed with the invariant culture, so 0.5 always prints as "0.5".
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + " state " + GameManagerScript.Instance.GetCurrentState() + " timeScale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        List<GameObject> objects = Objects().ToList();
        foreach (GameObject g in objects)
        {
            // TextMeshPro text wins when an object has both kinds. Newlines are escaped so each
            // text stays on one output line.
            string text = g.GetComponent<TMP_Text>()?.text ?? g.GetComponent<Text>()?.text;
            if (text != null) Console.WriteLine(g.name + ": " + text.Replace("\n", "\\n"));
        }
        Camera cam = Camera.main;
        if (cam == null) return;
        foreach (GameObject g in objects)
        {
            Collider2D col = g.GetComponent<Collider2D>();
            if (col == null || !col.enabled) continue;
            // Only objects with an enabled 2D collider whose transform lands inside the screen
            // rectangle are listed. Coordinates are rounded, so 959.6,540.2 prints as 960,540.
            Vector3 p = cam.WorldToScreenPoint(g.transform.position);
            if (p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height)
            {
                Console.WriteLine(g.name + " @ " + (int)Mathf.Round(p.x) + "," + (int)Mathf.Round(p.y));
            }
        }
    }
}
