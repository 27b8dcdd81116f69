/*
 * Tests that drive a freshly built game scene frame by frame and check enemy spawning, movement,
 * firing, damage, difficulty steps and shader parameters. Scene.Step advances one frame and
 * Scene.Run advances a span of game time. Scene.Set writes non-public fields so a test can narrow
 * the game before it runs. Narrow caps enemies per type and pushes difficulty steps out of reach.
 * SpawnTimes counts new Enemy objects frame by frame, and Gaps turns those times into intervals.
 * Tests that need a second setup call Scene.Clear and then Example.BuildScene, the same order the
 * constructor uses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene and runs it in the stand-in's frame loop, in game time.
public class GameTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every Fact starts here. Clearing first leaves
    /// no objects from an earlier test, which would make Single&lt;T&gt; throw.
    /// </summary>
    public GameTests()
    {
        Scene.Clear();
        Example.BuildScene();
    }

    /// <summary>
    /// The player is looked up by tag on every access, so it still resolves after a test rebuilds
    /// the scene.
    /// </summary>
    static Transform Player { get { return GameObject.FindGameObjectWithTag("Player").transform; } }

    static T Single<T>() where T : Object
    {
        // LINQ Single throws on zero or on several matches, so this lookup also asserts that
        // exactly one such object exists.
        return Object.FindObjectsOfType<T>().Single();
    }

    // Leaves room for the given enemies only, with no difficulty steps.
    static EnemyManager Narrow(int asteroids, int homing, int shooting)
    {
        EnemyManager manager = Single<EnemyManager>();
        // The counts go in parameter order: asteroids, homing, shooting. A zero leaves that type
        // no room at all.
        Scene.Set(manager, "maxEnemyCountPerType", new[] { asteroids, homing, shooting });
        // A 1000-second interval is far beyond the longest run here, about 45 s of game time.
        Scene.Set(Single<GameManager>(), "difficultyIncreaseInterval", 1000f);
        return manager;
    }

    // Runs the frames and returns the times at which enemies appeared.
    static List<float> SpawnTimes(float seconds)
    {
        List<float> times = new List<float>();
        // Adding 0.5 before the int cast rounds to the nearest frame count. For example, with a
        // 0.02 s delta, 8.5 s gives 425.5 and so 425 frames, and float error such as 424.9999
        // still gives 425.
        for (int i = (int)(seconds / Time.deltaTime + 0.5f); i > 0; i--)
        {
            int before = Object.FindObjectsOfType<Enemy>().Length;
            Scene.Step();
            // Each enemy gained in a frame adds one entry, so two spawns in the same frame record
            // the same time twice.
            for (int n = Object.FindObjectsOfType<Enemy>().Length; n > before; n--) { times.Add(Time.time); }
        }
        return times;
    }

    static List<float> Gaps(float seconds)
    {
        List<float> times = SpawnTimes(seconds);
        // The Select index i pairs element i+1 with element i. Times 1, 5 and 9 give gaps 4 and 4,
        // and fewer than two times give an empty list.
        return times.Skip(1).Select((t, i) => t - times[i]).ToList();
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Vectors match when their distance is under 0.01. The message prints each component for
        // the failure report.
        Assert.True((expected - actual).magnitude < 0.01f, $"({expected.x}, {expected.y}, {expected.z}) != ({actual.x}, {actual.y}, {actual.z})");
    }

    [Fact]
    public void SpawningPlacesAnimatesActivatesAndStops()
    {
        Scene.Run(1f);
        Enemy enemy = Single<Enemy>();
        SpawnAnimation animation = Single<SpawnAnimation>();
        Vector3 spawned = enemy.transform.position;
        // One second in, the spawn animation's shader progress sits near its midpoint.
        Assert.InRange(animation.GetComponent<MeshRenderer>().material.GetFloat("_Progress"), 0.45f, 0.55f);
        Scene.Run(1.5f);
        // Unity's overloaded == reports a destroyed object as null, so this shows the animation
        // object has been removed.
        Assert.True(animation == null);
        Assert.NotEqual(spawned, enemy.transform.position);
        // Every spawn keeps clear of the player at the centre and of the borders.
        for (int i = 0; i < 1500; i++)
        {
            Scene.Step();
            foreach (SpawnAnimation s in Object.FindObjectsOfType<SpawnAnimation>())
            {
                Vector3 p = s.transform.position;
                // z is dropped, so only the distance in the plane is checked against the radius of
                // 5.
                Assert.True(new Vector3(p.x, p.y, 0f).magnitude > 5f && Mathf.Abs(p.x) < 9.4f && Mathf.Abs(p.y) < 9.4f);
            }
        }
        EnemyManager.Instance.StopSpawning();
        int count = Object.FindObjectsOfType<Enemy>().Length;
        Scene.Run(10f);
        // The count stays the same for ten seconds, so nothing spawned and nothing was removed.
        Assert.Equal(count, Object.FindObjectsOfType<Enemy>().Length);

        // A stop and start within one wait leaves one spawn cycle, which spawns again at 5 and 9 s.
        Scene.Clear();
        Example.BuildScene();
        Narrow(30, 0, 0);
        Scene.Run(1f);
        EnemyManager.Instance.StopSpawning();
        EnemyManager.Instance.StartSpawning();
        // The 8.5 s run ends at 9.5 s, which covers the spawns at 5 and 9 s. A second spawn cycle
        // would add more times.
        Assert.Equal(2, SpawnTimes(8.5f).Count);
    }

    [Fact]
    public void AsteroidDriftsFacingItsWayAndWraps()
    {
        Narrow(1, 0, 0);
        // By 2.1 s the asteroid has finished spawning and moves every frame.
        Scene.Run(2.1f);
        Transform asteroid = Single<EnemyAsteriod>().transform;
        bool wrapped = false;
        for (int i = 0; i < 1000; i++)
        {
            Vector3 before = asteroid.position;
            Scene.Step();
            Vector3 step = asteroid.position - before;
            // A normal step is 0.05 units, so a jump over 1 unit can only be a wrap.
            if (step.magnitude > 1f)
            {
                wrapped = true;
                // After a wrap the asteroid sits exactly on a border line at ±10.
                Assert.True(Mathf.Abs(asteroid.position.x) == 10f || Mathf.Abs(asteroid.position.y) == 10f);
                continue;
            }
            Assert.Equal(0.05f, step.magnitude, 3);
            // The forward axis follows the direction of travel.
            Near(step.normalized, asteroid.rotation * Vector3.forward);
            Assert.True(Mathf.Abs(asteroid.position.x) < 11.05f && Mathf.Abs(asteroid.position.y) < 11.05f);
        }
        Assert.True(wrapped);
    }

    [Fact]
    public void HomingEnemyPausesReaimsAndClosesOnThePlayer()
    {
        Narrow(0, 1, 0);
        Scene.Run(2.5f);
        Transform homing = Single<EnemyHoming>().transform;
        // The player moves off the enemy's line; the re-aim at 3.9 s follows, with a pause to 4.26 s.
        Player.position = new Vector3(-homing.position.y, homing.position.x, 0f).normalized * 9f;
        // This runs to 3.96 s, inside the pause that lasts until 4.26 s.
        Scene.Run(1.46f);
        Vector3 paused = homing.position;
        Scene.Run(0.1f);
        Near(paused, homing.position);
        // The forward axis lies along the line from the player to the enemy.
        Near((paused - Player.position).normalized, homing.rotation * Vector3.forward);
        float distance = (Player.position - paused).magnitude;
        Scene.Run(1f);
        // This second covers 4.06 to 5.06 s, of which the enemy still pauses until 4.26 s, and it
        // closes 2.5 to 2.8 units.
        Assert.InRange(distance - (Player.position - homing.position).magnitude, 2.5f, 2.8f);
    }

    [Fact]
    public void ShootingEnemyWaitsAtABorderCirclesTheCornersAndFires()
    {
        Narrow(0, 0, 1);
        Scene.Run(2.1f);
        Transform shooter = Single<EnemyShooting>().transform;
        Transform first = Single<ProjectileEnemy>().transform;
        Vector3 fired = first.position;
        Scene.Run(0.1f);
        // Over 0.1 s the first shot travels from where it was fired towards the player.
        Near((Player.position - fired).normalized, (first.position - fired).normalized);

        HashSet<ProjectileEnemy> shots = new HashSet<ProjectileEnemy>();
        List<Vector3> corners = new List<Vector3>();
        int waited = 0;
        for (int i = 0; i < 3000; i++)
        {
            Vector3 before = shooter.position;
            Scene.Step();
            Vector3 position = shooter.position;
            shots.UnionWith(Object.FindObjectsOfType<ProjectileEnemy>());
            if (position.Equals(before))
            {
                // Only frames without movement within 1.5 units of a border count as waiting.
                waited += Mathf.Min(10f - Mathf.Abs(position.x), 10f - Mathf.Abs(position.y)) < 1.5f ? 1 : 0;
                continue;
            }
            Near((Player.position - position).normalized, shooter.rotation * Vector3.forward);
            // The signs of x and y pick the nearest corner of the ±10 square. A coordinate of
            // exactly 0 gives 0 on that axis.
            Vector3 corner = new Vector3(10f * System.Math.Sign(position.x), 10f * System.Math.Sign(position.y), 0f);
            // A corner is recorded only once waiting has begun, only within 1.6 units, and only
            // when it differs from the last one recorded.
            if (waited > 0 && (corner - position).magnitude < 1.6f && (corners.Count == 0 || !corners.Last().Equals(corner))) { corners.Add(corner); }
        }
        Assert.InRange(waited, 45, 55);
        Assert.True(corners.Count >= 5);
        // Consecutive corners 20 apart are neighbours along a side, not diagonals, which are about
        // 28.3 apart.
        for (int i = 1; i < 5; i++) { Assert.Equal(20f, (corners[i] - corners[i - 1]).magnitude, 3); }
        Assert.Equal(4, corners.Take(4).Distinct().Count());
        // Four distinct corners followed by a return to the first make one full lap.
        Assert.Equal(corners[0], corners[4]);
        Assert.True(shots.Count >= 15);

        // Frozen past the end of a cooldown, it holds fire, then fires again once it thaws.
        typeof(Enemy).GetMethod("FreezeEnemyTemporary", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shooter.GetComponent<Enemy>(), new object[] { 4f });
        int held = shots.Count;
        for (int i = 0; i < 200; i++)
        {
            Scene.Step();
            shots.UnionWith(Object.FindObjectsOfType<ProjectileEnemy>());
        }
        Assert.Equal(held, shots.Count);
        Scene.Run(0.1f);
        // Once the freeze ends, a projectile not seen before appears.
        Assert.Contains(Object.FindObjectsOfType<ProjectileEnemy>(), p => !shots.Contains(p));
    }

    [Fact]
    public void ProjectileFliesScrollsItsNoiseAndGoesPastABorder()
    {
        Narrow(0, 0, 1);
        Scene.Run(2.1f);
        ProjectileEnemy shot = Single<ProjectileEnemy>();
        Vector3 start = shot.transform.position;
        Scene.Run(1f);
        Vector3 flown = shot.transform.position - start;
        // One second of flight covers 6 units.
        Assert.Equal(6f, flown.magnitude, 2);
        Material mat = shot.GetComponent<MeshRenderer>().material;
        // The noise scroll speed points opposite to the flight direction.
        Near(-1f * flown.normalized, new Vector3(mat.GetFloat("_NoiseSpeedX"), mat.GetFloat("_NoiseSpeedY"), 0f));
        Vector3 last = start;
        // The loop ends once the shot is destroyed, so last holds its position from the frame
        // before removal.
        for (int i = 0; i < 500 && shot != null; i++)
        {
            last = shot.transform.position;
            Scene.Step();
        }
        Assert.True(shot == null);
        Assert.True(Mathf.Max(Mathf.Abs(last.x), Mathf.Abs(last.y)) > 9.85f);
    }

    [Fact]
    public void DamageKillsAtTheHitThatEndsItsHealth()
    {
        EnemyManager manager = Narrow(1, 0, 0);
        Scene.Run(1f);
        Enemy asteroid = Single<Enemy>();
        Collider collider = asteroid.GetComponent<Collider>();
        // These five hits land at 1 s, while the asteroid is still spawning. The later hits show
        // they took no health.
        for (int i = 0; i < 5; i++) { asteroid.DamageEnemy(1); }
        Scene.Run(1.5f);
        asteroid.DamageEnemy(1);
        asteroid.DamageEnemy(1);
        Assert.True(collider.enabled);
        asteroid.DamageEnemy(1);
        // The third hit after spawning disables the collider, so the asteroid has three health
        // once it is active.
        Assert.False(collider.enabled);
        Assert.False(asteroid.GetComponent<Renderer>().enabled);
        // Starting from a fresh scene, this single kill scores 10.
        Assert.Equal(10, GameManager.Instance.GetHighScore());
        // Same checks reference identity, so the kill swaps in the manager's destroy clip.
        Assert.Same(manager.destroy, asteroid.GetComponent<AudioSource>().clip);
        DissolveManager dissolve = Single<DissolveManager>();
        Assert.True(dissolve.Animate);
        Scene.Run(0.1f);
        Assert.True(dissolve.GetComponent<MeshRenderer>().material.GetFloat("_Dissolve") > 0f);
        Scene.Run(0.3f);
        Assert.True(dissolve == null);
        // The dissolve effect is gone within 0.4 s, but the asteroid itself lasts until somewhere
        // between 0.4 and 0.6 s.
        Assert.True(asteroid != null);
        Scene.Run(0.2f);
        Assert.True(asteroid == null);
        // Its count was freed, so the next spawn at 4.02 s has room.
        Scene.Run(1.5f);
        Assert.Single(Object.FindObjectsOfType<EnemyAsteriod>());
    }

    [Fact]
    public void DifficultyStepsShortenSpawningThenPulseAndTint()
    {
        Material background = Single<DrawTrail>().GetComponent<MeshRenderer>().material;
        // 15.5 s of spawning is enough to cross the first difficulty step at the default interval.
        List<float> spawns = SpawnTimes(15.5f);
        Assert.Equal(1.8f, EnemyManager.Instance.GetSpawnDuration(), 4);
        Assert.Equal(1.5f, background.GetFloat("_EdgePulseMinRadius"), 2);
        Assert.Equal(2f, background.GetFloat("_EdgePulseMaxRadius"), 2);
        // The exact equality holds only if the pulse colour's red channel was set straight to 0.2.
        Assert.Equal(0.2f, background.GetColor("_EdgePulseColor").r);
        spawns.AddRange(SpawnTimes(5f));
        Assert.Equal(0f, background.GetFloat("_EdgePulseIntensity"));
        // Five seconds later the pulse intensity is back to 0 and the red channel has reached
        // 1.16.
        Assert.Equal(1.16f, background.GetColor("_EdgePulseColor").r, 3);
        // The first gap is 4 s, and a later gap shrinks to 3.9 s after the step.
        Assert.Equal(4f, spawns[1] - spawns[0], 2);
        Assert.Equal(3.9f, spawns[5] - spawns[4], 2);
        // The returned times are ignored; this call only advances the game to 45 s.
        SpawnTimes(24.5f);
        int asteroids = Object.FindObjectsOfType<EnemyAsteriod>().Length;
        Scene.Step();
        // This single frame adds three asteroids at once.
        Assert.Equal(asteroids + 3, Object.FindObjectsOfType<EnemyAsteriod>().Length);
    }

    [Fact]
    public void TrailFollowsThePlayer()
    {
        DrawTrail drawTrail = Single<DrawTrail>();
        Scene.Step();
        Player.position = new Vector3(5f, -5f, 0f);
        Scene.Step();
        Material background = drawTrail.GetComponent<MeshRenderer>().material;
        // The trail material is a private field, so the test reads it by reflection.
        Material trail = (Material)typeof(DrawTrail).GetField("trail", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(drawTrail);
        Assert.Same(drawTrail.trailTexture, background.GetTexture("_TrailTex"));
        foreach (Material mat in new[] { trail, background })
        {
            // World (5, -5) maps into 0 to 1 across the ±10 play area: (5 + 10) / 20 = 0.75 and
            // (-5 + 10) / 20 = 0.25.
            Assert.Equal(0.75f, mat.GetFloat("_PositionX"), 3);
            Assert.Equal(0.25f, mat.GetFloat("_PositionY"), 3);
        }
        Material feed = Single<FeedTrail>().trailMaterial;
        // The feed material receives the player's world coordinates unchanged.
        Assert.Equal(5f, feed.GetFloat("_PositionX"), 3);
        Assert.Equal(-5f, feed.GetFloat("_PositionY"), 3);
    }

    [Fact]
    public void FullTypesAreSkippedAndTheFullFlagIsRecomputed()
    {
        // Types with a maximum of zero are full from the start; with every type full, none spawns.
        EnemyManager manager = Narrow(0, 3, 0);
        // 14 s allows exactly three homing spawns, which fill the cap.
        Scene.Run(14f);
        Assert.Equal(3, Object.FindObjectsOfType<EnemyHoming>().Length);
        Assert.Equal(3, Object.FindObjectsOfType<Enemy>().Length);
        manager.SetMaxEnemyCountRelative(manager.HOMING(), 2);
        // A net change of zero must leave the type still counted as full.
        manager.SetMaxEnemyCountRelative(manager.HOMING(), -2);
        Scene.Run(4f);
        Assert.Equal(3, Object.FindObjectsOfType<Enemy>().Length);
        manager.SetMaxEnemyCountRelative(manager.HOMING(), 1);
        Scene.Run(4f);
        // Raising the cap by one gives room for one more spawn within 4 s.
        Assert.Equal(4, Object.FindObjectsOfType<EnemyHoming>().Length);
    }

    [Fact]
    public void SpawnFrequencyMovesItsBoundsInFixedAndRandomMode()
    {
        EnemyManager manager = Narrow(30, 0, 0);
        Scene.Step();
        // Fixed: the minimum moves and the maximum follows, whatever the flag.
        manager.SetSpawnFrequencyRelative(false, -1f);
        // The minimum moving down by one gives a fixed gap of 3 s, one less than the 4 s gap seen
        // at the default.
        Assert.All(Gaps(20f), gap => Assert.Equal(3f, gap, 2));

        Scene.Clear();
        Example.BuildScene();
        manager = Narrow(30, 0, 0);
        Scene.Set(manager, "spawnFrequencyNotRandom", false);
        Scene.Set(manager, "maximumTimeBetweenSpawns", 6f);
        Scene.Step();
        // Random: the flag picks the bound that moves.
        manager.SetSpawnFrequencyRelative(true, 2f);
        // Every gap stays at 6, so this call raised the lower bound up to the 6 s upper bound.
        Assert.All(Gaps(20f), gap => Assert.Equal(6f, gap, 2));
        manager.SetSpawnFrequencyRelative(false, 2f);
        List<float> gaps = Gaps(40f);
        // With false, the upper bound rises to 8, so gaps fall between 6 and 8.
        Assert.All(gaps, gap => Assert.InRange(gap, 5.99f, 8.01f));
        // A spread over 0.5 s shows the gaps really are drawn at random.
        Assert.True(gaps.Max() - gaps.Min() > 0.5f);
    }
}
