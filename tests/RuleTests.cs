/*
 * These tests drive a built game scene through the Play helper and EngineHost frames, checking
 * trophy counters, spawn gating, speed caps, the kick window, pooling, parallax tiling, the power
 * gauge curve, coin scoring and collision effects. Most cases start from Flying, which marks
 * tutorials as seen in PlayerPrefs and then launches. Private members are reached by name through
 * Play.Call, Set and Get. Time advances either by a span with Play.Raw or one frame at a time with
 * EngineHost.RunFrame. PlayerPrefs holds the counters and trophy levels, so values written there
 * carry from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches the jobs rest on, one group of cases per test.</summary>
public class RuleTests
{
    /// <summary>A launched game whose kick, cloud and plane tutorials were already seen (raw frames never stall in TUTO).</summary>
    static Play Flying()
    {
        // The flags are written in the before callback so they are in place while the Play is
        // built.
        Play p = new Play(before: () => { foreach (string t in new[] { "tuto_kick", "tuto_cloud", "tuto_plane" }) PlayerPrefs.SetInt(t, 1); });
        p.Launch();
        return p;
    }

    [Fact]
    public void TrophyLevelsSkipThresholdsAndPrincessLevels()
    {
        // Clears every counter and trophy level so each threshold below is reached from a known
        // count.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("SANDWICH_NB", 24);
        Assert.True(TropheesManager.eatSandwich()); // 25 passes 10 and 25 at once
        Assert.Equal(2, PlayerPrefs.GetInt(TropheesManager.SANDWICH_TROPHEE));
        Assert.False(TropheesManager.eatSandwich()); // 26, between thresholds
        Assert.Equal(2, PlayerPrefs.GetInt(TropheesManager.SANDWICH_TROPHEE));
        // Each counter starts at 28. The call that makes it 29 returns false and the one that
        // makes it 30 returns true with level 1, so these counters have a threshold at 30 but none
        // at 25.
        foreach ((Func<bool> f, string nb, string key) in new (Func<bool>, string, string)[] {
            (TropheesManager.punch, "PUNCH_NB", TropheesManager.PUNCH_TROPHEE),
            (TropheesManager.transformIntoPlane, "PLANE_NB", TropheesManager.PLANE_TROPHEE),
            (TropheesManager.transformIntoCloud, "CLOUD_NB", TropheesManager.CLOUD_TROPHEE) })
        {
            PlayerPrefs.SetInt(nb, 28);
            Assert.False(f()); // 29: level 2 on the sandwich thresholds, nothing on these
            Assert.True(f());
            Assert.Equal((30, 1), (PlayerPrefs.GetInt(nb), PlayerPrefs.GetInt(key)));
        }
        // Only the two eatSandwich calls touched this counter, so it is still 26.
        Assert.Equal(26, PlayerPrefs.GetInt("SANDWICH_NB"));

        // The first save of princess n sets the level to n+1 and returns true. Saving the same
        // princess again returns false.
        for (int n = 0; n < 3; n++)
        {
            Assert.True(TropheesManager.savePrincess(n));
            Assert.Equal(n + 1, PlayerPrefs.GetInt(TropheesManager.PRINCESS_TROPHEE));
            Assert.False(TropheesManager.savePrincess(n));
        }
        // Re-saving an earlier princess returns false and leaves the level at 3.
        Assert.False(TropheesManager.savePrincess(1));
        Assert.Equal(3, PlayerPrefs.GetInt(TropheesManager.PRINCESS_TROPHEE));
        // These 98 calls plus the one below bring PRINCESS_NB to 99, so the earlier saves of 0 to
        // 2 must not have added to that count.
        for (int i = 1; i < 99; i++) Assert.False(TropheesManager.savePrincess(3));
        Assert.Equal(3, PlayerPrefs.GetInt(TropheesManager.PRINCESS_TROPHEE));
        Assert.True(TropheesManager.savePrincess(3)); // the 99th count
        Assert.Equal((99, 4), (PlayerPrefs.GetInt("PRINCESS_NB"), PlayerPrefs.GetInt(TropheesManager.PRINCESS_TROPHEE)));
        // Past the 99th count the level stays at 4 and further saves return false.
        Assert.False(TropheesManager.savePrincess(3));
    }

    [Fact]
    public void SpawnRules()
    {
        Play p = Flying();
        string[] names = { "Foe", "Sandwich", "Cloud", "Plane" };
        // Spawn adds the expected per-kind deltas to this snapshot and compares all four kinds, so
        // a stray spawn of another kind fails the check.
        int[] before = names.Select(n => p.Active(n)).ToArray();
        void Spawn(string name, params int[] added)
        {
            // One instance with chance 1 and a very low yMin, so only the game's own spawn rules
            // can refuse it.
            Play.Call(p.game, "spawnObject", 5f, new JSONObject("{\"instances\":[{\"name\":\"" + name + "\",\"chance\":1,\"hitRatio\":1,\"yMin\":-1000}]}"));
            for (int i = 0; i < names.Length; i++) before[i] += added[i];
            Assert.Equal(before, names.Select(n => p.Active(n)).ToArray());
        }
        Spawn("Sandwich", 0, 0, 0, 0); // full energy
        p.energy.Value--;
        // Asking for a Foe yields a Sandwich the first time, and firstSandwich is set to 2.
        Spawn("Foe", 0, 1, 0, 0); // the first sandwich is forced
        Assert.Equal(2, PlayerPrefs.GetInt("firstSandwich"));
        // After that, a Foe request spawns a Foe.
        Spawn("Foe", 1, 0, 0, 0);
        // With cloudRatio at 0 a Cloud is refused, and at 1 it spawns.
        Play.Set(p.game, "cloudRatio", 0f);
        Spawn("Cloud", 0, 0, 0, 0);
        Play.Set(p.game, "cloudRatio", 1f);
        Spawn("Cloud", 0, 0, 1, 0);
        // While in CLOUD, neither Cloud nor Plane spawns. While in PLANE, no Cloud spawns.
        p.scene.gameManager.SendEvent("CLOUD_TRANSFORM");
        Assert.Equal("CLOUD", p.State);
        Spawn("Cloud", 0, 0, 0, 0);
        Spawn("Plane", 0, 0, 0, 0);
        p.scene.gameManager.SendEvent("END_TRANSFORM");
        p.scene.gameManager.SendEvent("PLANE_TRANSFORM");
        Assert.Equal("PLANE", p.State);
        Spawn("Cloud", 0, 0, 0, 0);
    }

    [Fact]
    public void SpeedCapsScaleWithPowerRatio()
    {
        Play p = Flying();
        p.game.setPowerGaugeSpeed(2); // PowerRatio 1.2
        p.speed.Value = new Vector2(200, 0);
        p.game.finnFly();
        // A speed of 200 is cut to the cap of 97 scaled by 1.2, about 116.4.
        Assert.Equal(97 * 1.2, p.speed.Value.magnitude, 2);
        p.speed.Value = new Vector2(10, -50);
        p.game.finnFly();
        // The downward speed of -50 is cut to -18 with no 1.2 factor applied.
        Assert.Equal(-18, p.speed.Value.y, 4);
    }

    [Fact]
    public void KickIsFullInTheLowWindowAndSmallAfterIt()
    {
        Play p = Flying();
        Play.Set(p.game, "distGenerated", 1e6f); // nothing spawns in the way
        // 0.2 is the factor the small kick is expected to carry relative to the full kick.
        Play.Set(p.game, "kickMultiplier", 0.2f);
        Vector2 v = new Vector2(30, 0);
        p.finn.localPosition = new Vector3(p.finn.localPosition.x, 1400, 0); // 70 m: under the 71 m window at vy -18
        p.speed.Value = new Vector2(20, -18);
        Play.Raw(0.55f);
        float inside = p.game.kickAss(v).magnitude;
        Assert.Equal(new Vector2(12, 30).magnitude, inside, 3);
        p.finn.localPosition = new Vector3(p.finn.localPosition.x, 5000, 0);
        Play.Raw(0.55f);
        // At 5000 Finn is above the window, and the same kick comes out at exactly 0.2 of the full
        // one.
        Assert.Equal(0.2 * inside, p.game.kickAss(v).magnitude, 3);
        // The delayed reset of the multiplier must not log an error during these frames.
        Assert.DoesNotContain(EngineHost.Errors, e => e.Contains("delayedSetKickMultiplier"));
    }

    [Fact]
    public void PoolHandsAnItemOutOnce()
    {
        Play p = Flying();
        GameObject foe = p.Place("Foe", 1500, 3000);
        Vector3 at = foe.transform.localPosition;
        JSONObject prefabs = new JSONObject(Trad.GetGDText("gameData"))["prefabs"];
        // Runs up to 600 frames until the foe is released. On every frame, each pool must hold no
        // duplicates and stay within the capacity listed in gameData, where the prefabs list
        // alternates name and count.
        for (int f = 0; f < 600 && foe.activeSelf; f++)
        {
            // An active foe must not move.
            Assert.Equal(at, foe.transform.localPosition);
            EngineHost.RunFrame();
            for (int i = 0; i < prefabs.list.Count; i += 2)
            {
                List<GameObject> pool = p.Pool(prefabs[i].str).pool;
                Assert.Equal(pool.Count, pool.Distinct().Count());
                Assert.InRange(pool.Count, 0, (int)prefabs[i + 1].n);
            }
        }
        Assert.False(foe.activeSelf);
        // The foe is released once Finn is 1200 to 1300 units past it.
        Assert.InRange(p.finn.localPosition.x - at.x, 1200, 1300);
        // The released foe is back in its pool exactly once.
        Assert.Single(p.Pool("Foe").pool, foe);
    }

    [Fact]
    public void ParallaxTilesCoverTheViewAndReturn()
    {
        Play p = Flying();
        ParallaxPlan plan = p.scene.field1.GetComponent<ParallaxPlan>();
        float w = plan.tileWidth;
        Play.Raw(0.6f); // the slingshot's unzoom tween still sets the camera after the level for 0.5 s
        int firstMin = int.MaxValue;
        Dictionary<int, ParallaxTile> last = new Dictionary<int, ParallaxTile>();
        for (int f = 0; f < 120; f++)
        {
            EngineHost.RunFrame();
            Rect r = (Rect)Play.Call(plan, "getCameraRectInPlan", plan.gameObject);
            // Expected tile indexes come from the camera rect widened on each side by 0.4 of its
            // height, divided by the tile width and floored. For example, with w 1000, xMin 2500
            // and height 1000, imin is floor(2.1) = 2.
            int imin = Mathf.FloorToInt((r.xMin - r.height * 0.4f) / w), imax = Mathf.FloorToInt((r.xMax + r.height * 0.4f) / w);
            ParallaxTile[] all = Enumerable.Range(0, p.scene.field1.childCount).Select(i => p.scene.field1.GetChild(i).GetComponent<ParallaxTile>()).Where(t => t != null).ToArray();
            ParallaxTile[] shown = all.Where(t => t.gameObject.activeSelf).OrderBy(t => t.index).ToArray();
            Assert.Equal(Enumerable.Range(imin, imax - imin + 1), shown.Select(t => t.index));
            Assert.All(shown, t => Assert.Equal(t.index * w, t.transform.localPosition.x));
            // Each shown tile has exactly one of its first three features children active.
            Assert.All(shown, t => Assert.Single(Enumerable.Range(0, 3), i => t.transform.Find("features").GetChild(i).gameObject.activeSelf));
            // A tile is inactive exactly when it sits in its pool.
            Assert.All(all, t => Assert.Equal(!t.gameObject.activeSelf, t.pool.pool.Contains(t.gameObject)));
            Assert.All(shown.Where(t => last.ContainsKey(t.index)), t => Assert.Same(last[t.index], t)); // kept, not redrawn
            last = shown.ToDictionary(t => t.index);
            firstMin = Math.Min(firstMin, imin);
        }
        // After 120 frames even the lowest tile index lies more than 3 above the first range, so
        // tiles left behind were released rather than kept.
        Assert.True(p.scene.field1.GetComponentsInChildren<ParallaxTile>().Min(t => t.index) > firstMin + 3);
    }

    [Fact]
    public void PowerCurve()
    {
        Play p = new Play();
        Transform bolt = p.scene.powerGame.transform.Find("lightningbolt");
        // Stop moves the bolt to x and returns what stopGauge reads from it.
        float Stop(float x)
        {
            bolt.localPosition = new Vector3(x, bolt.localPosition.y, 0);
            return p.scene.powerGame.stopGauge();
        }
        float range = p.scene.powerGame.range;
        // The five points fall on 0.5 + 0.5·(1 − |x|/range)². At half range this gives 0.5 +
        // 0.5·0.25 = 0.625.
        Assert.Equal(1, Stop(0), 4);
        Assert.Equal(0.5, Stop(range), 4);
        Assert.Equal(0.5, Stop(-range), 4);
        Assert.Equal(0.625, Stop(range / 2), 4);
        Assert.Equal(0.625, Stop(-range / 2), 4);
    }

    [Fact]
    public void ScoreCoinsAtFreeAndFullRates()
    {
        try
        {
            foreach (bool full in new[] { false, true })
            {
                VersionManager.setFullVersionBought(full);
                Play p = Flying();
                p.Place("Foe");
                Play.Raw(0.1f);
                // Finn at height 10 falling at -10 crashes within 0.1 s.
                p.finn.localPosition = new Vector3(p.finn.localPosition.x, 10, 0);
                p.speed.Value = new Vector2(20, -10);
                Play.Raw(0.1f);
                Assert.Equal("CRASHED", p.State);
                float k = full ? 2 : 1;
                // The expected total has three parts: scrollX, half the top speed and 10 per
                // monster. Each part is doubled in the full version and truncated separately. For
                // example, a free game with scrollX 1234.6, top speed 97 and one monster gives
                // 1234 + 48 + 10 = 1292.
                string expected = "" + ((int)(k * p.scrollX) + (int)(k * 0.5f * Play.Get<float>(p.game, "maxSpeedReached")) + (int)(k * 10 * Play.Get<int>(p.game, "numMonsters")));
                Assert.Equal(1, Play.Get<int>(p.game, "numMonsters"));
                // The coin label counts up over time, so frames run for up to 15 s until it shows
                // the total.
                for (float t = 0; t < 15 && p.Text("ScorePanel/total/coins") != expected; t += EngineHost.FrameTime) EngineHost.RunFrame();
                Assert.Equal(expected, p.Text("ScorePanel/total/coins"));
            }
        }
        finally
        {
            // Restores the free version so later code does not see the doubled rate.
            VersionManager.setFullVersionBought(false);
        }
    }

    [Fact]
    public void WeakPullFoeHitsAndFullEnergySandwich()
    {
        // Only the cloud tutorial is marked as seen, so the launch hint still appears while
        // aiming.
        Play p = new Play(before: () => PlayerPrefs.SetInt("tuto_cloud", 1));
        Transform sling = p.scene.slingshot.targetSling.transform;
        Vector3 rest = sling.localPosition;
        // A weak pull does not launch. The game stays in AIMING, shows the launch hint, and the
        // sling springs back to rest within 1 s.
        Assert.False(p.player.Pull(100, 155));
        Assert.Equal("AIMING", p.State);
        Assert.True(p.Hud("tutos/launch").activeSelf);
        Assert.NotEqual(rest, sling.localPosition);
        Play.Raw(1);
        Assert.True((sling.localPosition - rest).magnitude < 0.01f);

        p.Launch();
        p.speed.Value = new Vector2(25, 0); // below friction, so the frame only adds gravity
        p.Place("Foe");
        Play.Raw(0.01f);
        // The foe hit takes the horizontal speed from 25 to 20.
        Assert.Equal(new Vector2(20, -0.25f), p.speed.Value);
        p.Place("Cloud");
        Play.Raw(0.01f);
        Assert.Equal("CLOUD", p.State);
        // In CLOUD state a foe hit leaves the speed unchanged but still counts a monster.
        Vector2 s = p.speed.Value;
        p.Place("Foe");
        Play.Raw(0.01f);
        Assert.Equal(s, p.speed.Value);
        Assert.Equal(2, Play.Get<int>(p.game, "numMonsters"));

        // A sandwich taken at full energy still counts toward SANDWICH_NB, and energy stays at 3.
        p.Place("Sandwich");
        Play.Raw(0.01f);
        Assert.Equal(1, PlayerPrefs.GetInt("SANDWICH_NB"));
        Assert.Equal(3, p.energy.Value);
    }
}
