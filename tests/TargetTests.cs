/*
 * Drives the game through scripted steps to check that scene targets react to shots, that flying
 * targets fall and score, that spawners hold while paused and keep a fixed number of standing
 * birds, and that the touch menu responds. Each fact passes the name of a static method to
 * Fresh.Run, and that method hands a step generator to Play.Run. The generator yields command
 * strings such as "load", "mouse", "frames" and "show", and runs asserts between the yields, so
 * each check sees the game after the frames the earlier commands asked for. An Arrivals object
 * keeps its state across repeated Watch calls within one test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Targets react, spawn and move; the touch UI and the helper components.</summary>
public class TargetTests
{
    /// <summary>
    /// The global:: prefix is needed because inside this class the bare name Fresh means this
    /// method, not the type.
    /// </summary>
    static void Fresh(string body) { global::Fresh.Run(typeof(TargetTests), body); }

    static int Active(string name)
    {
        // FindObjectsByType skips inactive objects by default, so only enabled sprites count, and
        // the name must match exactly, including the "(Clone)" suffix.
        return Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None).Count(r => r.name == name);
    }

    /// <summary>
    /// Throws if ScoreText holds anything but a plain integer.
    /// </summary>
    static int Score(Play g) { return int.Parse(g.Text("ScoreText")); }

    [Fact]
    public void SceneryTargetsReactToShots() { Fresh(nameof(Scenery)); }

    static IEnumerable<string> ScenerySteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "mouse 960 540";
        yield return "frames 2";
        yield return "show";
        foreach (string s in g.ShootAt("Tree")) yield return s;
        // One shot at the tree must leave exactly one bullet hole and two to four leaves.
        Assert.Equal(1, Active("BulletHole(Clone)"));
        Assert.InRange(Active("Leaf(Clone)"), 2, 4);
        Transform hat = Play.Find("PumpkinHat").transform;
        foreach (string s in g.ShootAt("PumpkinHat")) yield return s;
        // The hit hat is drawn behind at order -2 and, 60 frames later, sits at y -3.2 when
        // compared to one decimal place.
        Assert.Equal(-2, hat.GetComponent<SpriteRenderer>().sortingOrder);
        yield return "frames 60";
        Assert.Equal(-3.2f, hat.position.y, 1);
        foreach (string s in g.ShootAt("Mill")) yield return s;
        Assert.True(Play.Get<Animator>("Mill").enabled == false);
        yield return "frames 10";
        Assert.Null(Play.Find("Mill"));
        yield return "show";
        // Tree, hat and mill together give 40 points.
        Assert.Equal(40, Score(g));
        foreach (string s in g.ShootAt("WindowChicken")) yield return s;
        yield return "show";
        Assert.False(g.Shows("WindowChicken"));
        // The window bird adds 25, taking 40 to 65.
        Assert.Equal(65, Score(g));
        Assert.False(Play.Get<ObjectEnablerScript>("WindowChicken").IsEnabled);
        // It stays off for 610 frames while the view stays on it, and turns on only after the view
        // moves to the right edge and 600 more frames pass.
        yield return "frames 610";
        Assert.False(Play.Get<ObjectEnablerScript>("WindowChicken").IsEnabled);
        yield return "mouse 1900 540";
        yield return "frames 600";
        Assert.True(Play.Get<ObjectEnablerScript>("WindowChicken").IsEnabled);
        Transform mill = Play.Find("FallingMill").transform;
        yield return "show";
        foreach (string s in g.ShootAt("FallingMill")) yield return s;
        yield return "frames 60";
        // The shot falling mill comes to rest near y -1.
        Assert.Equal(-1, mill.position.y, 1);
        // Shot again and out of view before its timer ends: it comes back when the timer does.
        yield return "mouse 5 540";
        foreach (string s in g.WaitFor("WindowChicken", 20)) yield return s;
        foreach (string s in g.ShootAt("WindowChicken")) yield return s;
        yield return "mouse 1900 540";
        // 620 frames is enough for the restarted timer to run out while the bird is out of view.
        yield return "frames 620";
        Assert.True(Play.Get<ObjectEnablerScript>("WindowChicken").IsEnabled);
    }

    static void Scenery() { Play.Run(ScenerySteps); }

    [Fact]
    public void BirdsFallPlanesCrashBalloonsFallFlagsDropAndKillsGiveTheBonus() { Fresh(nameof(Flyers)); }

    static IEnumerable<string> FlyersSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "mouse 960 540";
        yield return "frames 2";
        // The flag is carried by a plane, so its parent is taken as the plane before the flag is
        // hit.
        foreach (string s in g.WaitFor("Flag(Clone)", 40)) yield return s;
        GameObject flag = g.SeenObject("Flag(Clone)");
        GameObject plane = flag.transform.parent.gameObject;
        // Hits the flag until it is no longer a child of the plane, then checks that it drops.
        foreach (string s in Play.Hit(flag, () => flag.transform.parent != plane.transform)) yield return s;
        float flagY = flag.transform.position.y;
        yield return "frames 30";
        Assert.True(flag.transform.position.y < flagY);
        foreach (string s in Play.Hit(plane, () => !plane.GetComponent<PlaneMovementScript>().IsAlive)) yield return s;
        Vector3 cameraAt = Camera.main.transform.localPosition;
        bool shook = false;
        // Watches the camera each frame for up to 900 frames while the plane falls, noting any
        // move as a shake.
        for (int i = 0; i < 900 && plane.activeSelf; i++)
        {
            yield return "frames 1";
            shook |= Camera.main.transform.localPosition != cameraAt;
        }
        Assert.False(plane.activeSelf);
        Assert.True(plane.transform.position.y <= -2);
        yield return "frames 1";
        // One extra frame covers a shake that starts on the frame the plane is switched off.
        Assert.True(shook || Camera.main.transform.localPosition != cameraAt);

        foreach (string s in g.WaitFor("Balloon(Clone)", 40)) yield return s;
        Transform balloon = g.SeenObject("Balloon(Clone)").transform;
        foreach (string s in Play.Hit(balloon.gameObject, () => !balloon.GetComponent<BalloonMovementScript>().IsAlive)) yield return s;
        float balloonY = balloon.position.y;
        yield return "frames 30";
        // A hit balloon drops about one unit in 30 frames.
        Assert.Equal(balloonY - 1, balloon.position.y, 1);

        // Waits up to 120 rounds of 30 frames for three flying birds to be in view.
        for (int i = 0; i < 120 && Birds(g).Count() < 3; i++)
        {
            yield return "frames 30";
            yield return "show";
        }
        int before = Score(g);
        // The first listed bird is kept as an object so it can still be checked once it leaves the
        // list.
        GameObject first = g.SeenObject(Birds(g).First());
        for (int kills = 0; kills < 3; kills++)
        {
            yield return "show";
            string bird = Birds(g).First();
            // The list is read again before each click, so every click goes to the current first
            // bird.
            yield return "mouse " + g.At(bird);
            foreach (string s in Play.Click(0)) yield return s;
        }
        Assert.False(first.GetComponent<MoorhuhnFlyingScript>().IsAlive);
        float y = first.transform.position.y;
        yield return "frames 40";
        Assert.True(first.transform.position.y < y - 1);
        // An alpha other than 1 shows the dead bird fading.
        Assert.NotEqual(1, first.GetComponent<SpriteRenderer>().color.a);
        yield return "show";
        int killed = Score(g);
        Assert.InRange(killed - before, 15, 75);
        yield return "frames 60";
        yield return "show";
        // The triple-hit bonus arrives within 60 frames of the third kill and adds exactly 5.
        Assert.Equal(killed + 5, Score(g));
        Assert.Equal("Triple hit! +5", g.Text("MessageText"));
    }

    /// <summary>Flying birds in view, the big ones first, as they are the easiest to hit.</summary>
    static IEnumerable<string> Birds(Play g)
    {
        // Keeps lines of the form "name @ position" for clones whose name contains Chicken but
        // does not start with Standing, and cuts each at " @ ". OrderBy is stable, so birds of the
        // same size keep their listed order.
        return g.Lines().Where(l => l.Contains("Chicken") && l.Contains("(Clone) @ ") && !l.StartsWith("Standing"))
            .Select(l => l.Substring(0, l.IndexOf(" @ "))).OrderBy(n => n.Contains("Big") ? 0 : n.Contains("Medium") ? 1 : 2);
    }

    static void Flyers() { Play.Run(FlyersSteps); }

    [Fact]
    public void SpawnersHoldWhilePausedAndAFullPoolWaitsForAReturn() { Fresh(nameof(Spawning)); }

    static IEnumerable<string> SpawningSteps(Play g)
    {
        // One instance for the whole test, so Seen and Vanished gather arrivals over every Watch
        // call.
        Arrivals arrivals = new Arrivals();
        yield return "load GameplayScene";
        yield return "mouse 960 540";
        foreach (string s in arrivals.Watch(600)) yield return s;
        // The spawners are switched off and on again while the pause they missed holds.
        GameObject spawners = Play.Find("Spawners");
        spawners.SetActive(false);
        yield return "press Pause";
        yield return "frames 1";
        spawners.SetActive(true);
        // Snapshots every deactivator with its position; after 900 paused frames the same objects
        // must sit at the same places.
        Dictionary<ChickenDeactivatorScript, Vector3> seen = Object.FindObjectsByType<ChickenDeactivatorScript>(FindObjectsSortMode.None).ToDictionary(c => c, c => c.transform.position);
        Assert.NotEmpty(seen);
        yield return "frames 900";
        Assert.Equal(seen, Object.FindObjectsByType<ChickenDeactivatorScript>(FindObjectsSortMode.None).ToDictionary(c => c, c => c.transform.position));
        yield return "press UICancel";
        foreach (string s in arrivals.Watch(2400)) yield return s;
        // After 2400 frames there are exactly three standing birds, and 600 more frames add none.
        Assert.Equal(3, Active("StandingChicken(Clone)"));
        foreach (string s in arrivals.Watch(600)) yield return s;
        Assert.Equal(3, Active("StandingChicken(Clone)"));
        yield return "show";
        GameObject standing = g.SeenObject("StandingChicken(Clone)");
        // Hits the standing bird until its collider turns off, then checks that it is gone 70
        // frames later.
        foreach (string s in Play.Hit(standing, () => !standing.GetComponent<Collider2D>().enabled)) yield return s;
        yield return "frames 70";
        Assert.Equal(2, Active("StandingChicken(Clone)"));
        foreach (string s in arrivals.Watch(600)) yield return s;
        // The pool is back to three, and the shot object itself shows again at full alpha.
        Assert.Equal(3, Active("StandingChicken(Clone)"));
        Assert.Equal(1, standing.GetComponent<SpriteRenderer>().color.a);
        Assert.Empty(arrivals.Vanished);
        // Nothing vanished while in view, and more than two balloons flew in.
        Assert.True(arrivals.Seen.Count(a => a.StartsWith("Balloon")) > 2);

        // New rounds with the camera held at either end: birds still come from beyond that edge.
        foreach ((string mouse, string arrival) in new[] { ("1910 540", "ChickenLeft(Clone) from the right end"), ("5 540", "ChickenRight(Clone) from the left end") })
        {
            yield return "press Pause";
            yield return "frames 1";
            yield return "click RestartButton";
            yield return "mouse " + mouse;
            foreach (string s in arrivals.Watch(1500)) yield return s;
            Assert.Contains(arrivals.Seen, a => a.EndsWith(arrival));
        }
    }

    static void Spawning() { Play.Run(SpawningSteps); }

    [Fact]
    public void TouchUIAndHelpersFollowTheirEvents() { Fresh(nameof(Helpers)); }

    static IEnumerable<string> HelpersSteps(Play g)
    {
        yield return "offline";
        foreach (string s in Play.ToMainPanel) yield return s;
        yield return "touch 100 100 began";
        yield return "frames 1";
        yield return "touch 100 100 ended";
        yield return "frames 2";
        yield return "show";
        // With the network offline, a tap shows the swipe hint but not the no-internet text.
        Assert.Equal("Swipe to choose, tap to start", g.Text("SwipeHint"));
        Assert.False(g.Shows("NoInternetText"));
        yield return "press UICancel";
        yield return "frames 1";
        yield return "show";
        Assert.False(g.Shows("SwipeHint"));
        yield return "drag MenuIcons 960 490 1130 490";
        // Both drags start at x 960 and move 170 and then 740 pixels right; the icon row must end
        // at these anchored positions.
        Assert.Equal(new Vector2(220, -50), ((RectTransform)Play.Find("MenuIcons").transform).anchoredPosition);
        yield return "drag MenuIcons 960 490 1700 490";
        Assert.Equal(new Vector2(-440, -50), ((RectTransform)Play.Find("MenuIcons").transform).anchoredPosition);
    }

    static void Helpers() { Play.Run(HelpersSteps); }

    /// <summary>Flying birds and balloons that took off beyond an edge of the view and then came into
    /// it, by the side they came from and whether the camera was at that end of the level; and those
    /// switched off while in view.</summary>
    sealed class Arrivals
    {
        /// <summary>
        /// Maps each flyer found at the last check to whether it was on screen then.
        /// </summary>
        Dictionary<GameObject, bool> before = new Dictionary<GameObject, bool>();
        /// <summary>
        /// Flyers first found off the left or right side, with the side label, kept until they come
        /// into view or are no longer found.
        /// </summary>
        readonly Dictionary<GameObject, string> coming = new Dictionary<GameObject, string>();
        public readonly List<string> Seen = new List<string>(), Vanished = new List<string>();

        /// <summary>Runs the frames ten at a time, looking after each ten.</summary>
        public IEnumerable<string> Watch(int frames)
        {
            // Runs in batches of ten, so the count rounds up: Watch(605) runs 61 batches, 610
            // frames.
            for (int f = 0; f < frames; f += 10)
            {
                yield return "frames 10";
                // A camera rig beyond x 7 or below -7 counts as being at that end of the level.
                float rig = Object.FindFirstObjectByType<CameraManagerScript>().transform.position.x;
                Dictionary<GameObject, bool> now = new Dictionary<GameObject, bool>();
                foreach (GameObject o in Object.FindObjectsByType<MoorhuhnFlyingScript>(FindObjectsSortMode.None).Select(b => b.gameObject)
                    .Concat(Object.FindObjectsByType<BalloonMovementScript>(FindObjectsSortMode.None).Select(b => b.gameObject)))
                {
                    Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
                    // On screen means inside a fixed 1920 by 1080 pixel area.
                    now[o] = p.x >= 0 && p.x <= 1920 && p.y >= 0 && p.y <= 1080;
                    // Only a flyer not found at the last check and off to the side is marked; for
                    // example, screen x 2000 with the rig at 8 gives "right end".
                    if (!before.ContainsKey(o) && (p.x < 0 || p.x > 1920))
                    {
                        coming[o] = p.x > 1920 ? (rig > 7 ? "right end" : "right") : (rig < -7 ? "left end" : "left");
                    }
                    else if (now[o] && coming.Remove(o, out string side))
                    {
                        Seen.Add(o.name + " from the " + side);
                    }
                }
                // A flyer in view last time that is now not found, yet not destroyed (Unity's null
                // test), was switched off in view.
                Vanished.AddRange(before.Where(b => b.Value && b.Key != null && !now.ContainsKey(b.Key)).Select(b => b.Key.name + " at " + b.Key.transform.position));
                // ToList copies the keys first, because coming is changed inside the loop.
                foreach (GameObject gone in coming.Keys.Where(o => !now.ContainsKey(o)).ToList()) coming.Remove(gone);
                before = now;
            }
        }
    }
}
