using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 8, 9 and 15: targets react, spawn and move; the touch UI and the helper components.</summary>
public class TargetJobTests
{
    static void Fresh(string body) { global::Fresh.Run(typeof(TargetJobTests), body); }

    static int Active(string name)
    {
        return Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None).Count(r => r.name == name);
    }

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
        Assert.Equal(1, Active("BulletHole(Clone)"));
        Assert.InRange(Active("Leaf(Clone)"), 2, 4);
        Transform hat = Play.Find("PumpkinHat").transform;
        foreach (string s in g.ShootAt("PumpkinHat")) yield return s;
        Assert.Equal(-2, hat.GetComponent<SpriteRenderer>().sortingOrder);
        yield return "frames 60";
        Assert.Equal(-3.2f, hat.position.y, 1);
        foreach (string s in g.ShootAt("Mill")) yield return s;
        Assert.True(Play.Get<Animator>("Mill").enabled == false);
        yield return "frames 10";
        Assert.Null(Play.Find("Mill"));
        yield return "show";
        Assert.Equal(40, Score(g));
        foreach (string s in g.ShootAt("WindowChicken")) yield return s;
        yield return "show";
        Assert.False(g.Shows("WindowChicken"));
        Assert.Equal(65, Score(g));
        Assert.False(Play.Get<ObjectEnablerScript>("WindowChicken").IsEnabled);
        yield return "frames 610";
        Assert.False(Play.Get<ObjectEnablerScript>("WindowChicken").IsEnabled);
        yield return "mouse 1900 540";
        yield return "frames 600";
        Assert.True(Play.Get<ObjectEnablerScript>("WindowChicken").IsEnabled);
        Transform mill = Play.Find("FallingMill").transform;
        yield return "show";
        foreach (string s in g.ShootAt("FallingMill")) yield return s;
        yield return "frames 60";
        Assert.Equal(-1, mill.position.y, 1);
    }

    static void Scenery() { Play.Run(ScenerySteps); }

    [Fact]
    public void BirdsFallPlanesCrashBalloonsFallFlagsDropAndKillsGiveTheBonus() { Fresh(nameof(Flyers)); }

    static IEnumerable<string> FlyersSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "mouse 960 540";
        yield return "frames 2";
        foreach (string s in g.WaitFor("Flag(Clone)", 40)) yield return s;
        GameObject flag = g.SeenObject("Flag(Clone)");
        GameObject plane = flag.transform.parent.gameObject;
        foreach (string s in Play.Hit(flag, () => flag.transform.parent != plane.transform)) yield return s;
        float flagY = flag.transform.position.y;
        yield return "frames 30";
        Assert.True(flag.transform.position.y < flagY);
        foreach (string s in Play.Hit(plane, () => !plane.GetComponent<PlaneMovementScript>().IsAlive)) yield return s;
        Vector3 cameraAt = Camera.main.transform.localPosition;
        bool shook = false;
        for (int i = 0; i < 900 && plane.activeSelf; i++)
        {
            yield return "frames 1";
            shook |= Camera.main.transform.localPosition != cameraAt;
        }
        Assert.False(plane.activeSelf);
        Assert.True(plane.transform.position.y <= -2);
        yield return "frames 1";
        Assert.True(shook || Camera.main.transform.localPosition != cameraAt);

        foreach (string s in g.WaitFor("Balloon(Clone)", 40)) yield return s;
        Transform balloon = g.SeenObject("Balloon(Clone)").transform;
        foreach (string s in Play.Hit(balloon.gameObject, () => !balloon.GetComponent<BalloonMovementScript>().IsAlive)) yield return s;
        float balloonY = balloon.position.y;
        yield return "frames 30";
        Assert.Equal(balloonY - 1, balloon.position.y, 1);

        for (int i = 0; i < 120 && Birds(g).Count() < 3; i++)
        {
            yield return "frames 30";
            yield return "show";
        }
        int before = Score(g);
        GameObject first = g.SeenObject(Birds(g).First());
        for (int kills = 0; kills < 3; kills++)
        {
            yield return "show";
            string bird = Birds(g).First();
            yield return "mouse " + g.At(bird);
            foreach (string s in Play.Click(0)) yield return s;
        }
        Assert.False(first.GetComponent<MoorhuhnFlyingScript>().IsAlive);
        float y = first.transform.position.y;
        yield return "frames 40";
        Assert.True(first.transform.position.y < y - 1);
        Assert.NotEqual(1, first.GetComponent<SpriteRenderer>().color.a);
        yield return "show";
        int killed = Score(g);
        Assert.InRange(killed - before, 15, 75);
        yield return "frames 60";
        yield return "show";
        Assert.Equal(killed + 5, Score(g));
        Assert.Equal("Triple hit! +5", g.Text("MessageText"));
    }

    /// <summary>Flying birds in view, the big ones first, as they are the easiest to hit.</summary>
    static IEnumerable<string> Birds(Play g)
    {
        return g.Lines().Where(l => l.Contains("Chicken") && l.Contains("(Clone) @ ") && !l.StartsWith("Standing"))
            .Select(l => l.Substring(0, l.IndexOf(" @ "))).OrderBy(n => n.Contains("Big") ? 0 : n.Contains("Medium") ? 1 : 2);
    }

    static void Flyers() { Play.Run(FlyersSteps); }

    [Fact]
    public void SpawnersHoldWhilePausedAndAFullPoolWaitsForAReturn() { Fresh(nameof(Spawning)); }

    static IEnumerable<string> SpawningSteps(Play g)
    {
        yield return "load GameplayScene";
        yield return "mouse 960 540";
        yield return "frames 600";
        yield return "press Pause";
        yield return "frames 1";
        Dictionary<ChickenDeactivatorScript, Vector3> seen = Object.FindObjectsByType<ChickenDeactivatorScript>(FindObjectsSortMode.None).ToDictionary(c => c, c => c.transform.position);
        Assert.NotEmpty(seen);
        yield return "frames 900";
        Assert.Equal(seen, Object.FindObjectsByType<ChickenDeactivatorScript>(FindObjectsSortMode.None).ToDictionary(c => c, c => c.transform.position));
        yield return "press UICancel";
        yield return "frames 2400";
        Assert.Equal(3, Active("StandingChicken(Clone)"));
        yield return "frames 600";
        Assert.Equal(3, Active("StandingChicken(Clone)"));
        yield return "show";
        GameObject standing = g.SeenObject("StandingChicken(Clone)");
        foreach (string s in Play.Hit(standing, () => !standing.GetComponent<Collider2D>().enabled)) yield return s;
        yield return "frames 70";
        Assert.Equal(2, Active("StandingChicken(Clone)"));
        yield return "frames 600";
        Assert.Equal(3, Active("StandingChicken(Clone)"));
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
        Assert.Equal("Swipe to choose, tap to start", g.Text("SwipeHint"));
        Assert.False(g.Shows("NoInternetText"));
        yield return "press UICancel";
        yield return "frames 1";
        yield return "show";
        Assert.False(g.Shows("SwipeHint"));
        yield return "drag MenuIcons 960 490 1130 490";
        Assert.Equal(new Vector2(220, -50), ((RectTransform)Play.Find("MenuIcons").transform).anchoredPosition);
        yield return "drag MenuIcons 960 490 1700 490";
        Assert.Equal(new Vector2(-660, -50), ((RectTransform)Play.Find("MenuIcons").transform).anchoredPosition);
    }

    static void Helpers() { Play.Run(HelpersSteps); }
}
