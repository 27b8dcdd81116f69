// The host's part: builds the scene that the scripts expect, with the values a scene would hold,
// and runs it in the frame loop of stubs/UnityEngine. It stands in for the player's input and shots.
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Example
{
    public static void Main(string[] args)
    {
        // The run length in seconds comes from the first argument, parsed with the invariant
        // culture so the decimal mark is always a point; without an argument it is 90.
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 90f;
        BuildScene();
        // The tag was given in BuildScene; the lookup returns the first scene object that carries
        // it.
        Transform player = GameObject.FindGameObjectWithTag("Player").transform;
        // Only Background has a DrawTrail, so this is its renderer's material, read later for the
        // log. A property that has never been set reads as zeros in the stub Material.
        Material background = Object.FindObjectsOfType<DrawTrail>()[0].GetComponent<MeshRenderer>().material;

        // Frames are the seconds over the fixed 0.02 s step, rounded to the nearest whole: 90 s
        // gives 4500 frames. The bound is worked out again on each pass but cannot change, since
        // seconds and deltaTime stay fixed.
        for (int frame = 1; frame <= (int)(seconds / Time.deltaTime + 0.5f); frame++)
        {
            // The player's input: a slow circle round the centre.
            player.position = new Vector3(5f * Mathf.Cos(Time.time * 0.3f), 5f * Mathf.Sin(Time.time * 0.3f), 0f);
            // The position is set before Step so the scripts see this frame's input. Time.time
            // still holds the last frame's time here, and the circle of radius 5 at 0.3 rad/s
            // takes about 21 s per lap.
            Scene.Step();
            // Every 50 frames, which is one second of game time, a shot deals 1 damage.
            if (frame % 50 == 0) { HitNearestEnemy(player.position); }
            // Every 250 frames, which is 5 s, one status line is printed, so a 90 s run prints 18.
            if (frame % 250 == 0)
            {
                Color pulse = background.GetColor("_EdgePulseColor");
                System.Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "{0,4:F0}s score {1,4} spawn {2:F2}s asteroids {3} homing {4} shooting {5} projectiles {6} dissolves {7} pulse ({8:F2} {9:F2} {10:F2}) trail ({11:F2} {12:F2})",
                    Time.time, GameManager.Instance.GetHighScore(), EnemyManager.Instance.GetSpawnDuration(),
                    Alive<EnemyAsteriod>(), Alive<EnemyHoming>(), Alive<EnemyShooting>(),
                    Object.FindObjectsOfType<ProjectileEnemy>().Length, Object.FindObjectsOfType<DissolveManager>().Length,
                    pulse.r, pulse.g, pulse.b, background.GetFloat("_PositionX"), background.GetFloat("_PositionY")));
            }
        }
    }

    // The scene: player, background, managers and their prefabs.
    public static void BuildScene()
    {
        // A fixed seed makes values drawn through Random repeat from run to run, just as the fixed
        // step makes the frame times repeat.
        Random.InitState(7);

        // Main and GameManager.GetPlayerPosition both find the player by this tag.
        GameObject player = new GameObject("Player") { tag = "Player" };
        GameObject ship = new GameObject("Ship");
        // The ship is parented with its world place kept. Both objects sit at the origin, so its
        // local position is zero and it moves with the player.
        ship.transform.SetParent(player.transform);
        ship.AddComponent<FeedTrail>().trailMaterial = new Material(Shader.Find("Trail"));

        // Covers the play area just behind the play plane, on the Background layer.
        GameObject background = new GameObject("Background") { layer = LayerMask.NameToLayer("Background") };
        // NameToLayer gives 6 from the stub's layer table, so a raycast mask has to include that
        // layer to hit this object.
        background.transform.position = new Vector3(0f, 0f, 0.5f);
        // The stub treats a collider as the box of its position and scale, so this covers x and y
        // from -10 to 10, matching GameManager's default play area, and z from 0.45 to 0.55.
        background.transform.localScale = new Vector3(20f, 20f, 0.1f);
        background.AddComponent<MeshRenderer>();
        // Because this is a MeshCollider, a raycast hit reports where the hit point lies across
        // the box as textureCoord.
        background.AddComponent<MeshCollider>();
        background.AddComponent<DrawTrail>().trailShader = Shader.Find("Trail");
        DifficultyIncreaseAnimation pulse = background.AddComponent<DifficultyIncreaseAnimation>();
        // Scene.Set writes a private serialized field by name, searching base classes too, and
        // throws MissingFieldException when the name is wrong.
        Scene.Set(pulse, "pulseColor", new Color(0.2f, 0.4f, 0.8f, 1f));

        GameObject managers = new GameObject("Managers");
        // GameManager's difficulty coroutine calls StartAnimation through this reference. The
        // stub's Step runs every Awake before any Start, so both managers have awoken before
        // GameManager.Start reaches EnemyManager.
        Scene.Set(managers.AddComponent<GameManager>(), "difficultyIncreaseAnimation", pulse);
        EnemyManager enemyManager = managers.AddComponent<EnemyManager>();

        // Prefabs sit outside the scene, so they get no messages and FindObjectsOfType never sees
        // them until Instantiate clones them.
        GameObject projectile = Prefab<ProjectileEnemy>("Projectile");
        Scene.Set(projectile.GetComponent<ProjectileEnemy>(), "speed", 6f);
        GameObject shooting = EnemyPrefab<EnemyShooting>("Shooting", 3, 50, false);
        EnemyShooting shooter = shooting.GetComponent<EnemyShooting>();
        Scene.Set(shooter, "moveSpeed", 0.05f);
        Scene.Set(shooter, "minimalDistanceToBorder", 1.5f);
        Scene.Set(shooter, "borderToCirclingWait", 1f);
        Scene.Set(shooter, "shootingInitialWait", 2f);
        Scene.Set(shooter, "shootingMinWait", 2f);
        Scene.Set(shooter, "shootingMaxWait", 3f);
        Scene.Set(shooter, "projectilePrefab", projectile);

        Scene.Set(enemyManager, "EnemyPrefabs", new[] {
            EnemyPrefab<EnemyAsteriod>("Asteroid", 3, 10, true), EnemyPrefab<EnemyHoming>("Homing", 2, 20, false), shooting });
        // Three dissolve prefabs, listed in the same order as the three enemy prefabs.
        enemyManager.DissolvePrefabs = new[] {
            Prefab<DissolveManager>("AsteroidDissolve"), Prefab<DissolveManager>("HomingDissolve"), Prefab<DissolveManager>("ShootingDissolve") };
        Scene.Set(enemyManager, "spawnAnimationPrefab", Prefab<SpawnAnimation>("SpawnAnimation"));
        // 22050 samples at 44100 Hz make a 0.5 s clip.
        enemyManager.spawn = AudioClip.Create("Spawn", 22050, 1, 44100, false);
        enemyManager.destroy = AudioClip.Create("Destroy", 22050, 1, 44100, false);
    }

    static GameObject Prefab<T>(string name) where T : MonoBehaviour
    {
        GameObject prefab = Scene.Prefab(name);
        // The renderer is added before T, so T can find a MeshRenderer on the object, and every
        // clone gets a material of its own.
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<T>();
        return prefab;
    }

    static GameObject EnemyPrefab<T>(string name, int maxHealth, int highscoreWorth, bool screenWrapEnabled) where T : Enemy
    {
        GameObject prefab = Prefab<T>(name);
        prefab.AddComponent<MeshCollider>();
        prefab.AddComponent<AudioSource>();
        // The three fields are set through the Enemy base; Scene.Set climbs the base classes to
        // find them.
        Enemy enemy = prefab.GetComponent<Enemy>();
        Scene.Set(enemy, "maxHealth", maxHealth);
        Scene.Set(enemy, "highscoreWorth", highscoreWorth);
        Scene.Set(enemy, "screenWrapEnabled", screenWrapEnabled);
        return prefab;
    }

    // The player's shots: they hit the nearest enemy that still collides.
    static void HitNearestEnemy(Vector3 playerPosition)
    {
        // Only scene objects are searched, so prefabs are never hit, and enemies whose collider is
        // disabled are skipped. OrderBy keeps the original order on ties, so an equal distance
        // goes to the enemy found first. With no enemy left, the shot does nothing.
        Enemy nearest = Object.FindObjectsOfType<Enemy>().Where(e => e.GetComponent<Collider>().enabled)
            .OrderBy(e => (e.transform.position - playerPosition).magnitude).FirstOrDefault();
        if (nearest != null) { nearest.DamageEnemy(1); }
    }

    static int Alive<T>() where T : Enemy
    {
        // Counts with the same collider test that the shots use.
        return Object.FindObjectsOfType<T>().Count(e => e.GetComponent<Collider>().enabled);
    }
}
