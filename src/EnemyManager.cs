/*
 * Singleton spawner that keeps a per-type count and cap for enemy types 0, 1 and 2 (asteroid,
 * homing, shooting). A coroutine spawns one enemy after each wait whenever any type is under its
 * cap, choosing a free type and a spot away from the player and the edges. Each new enemy stays
 * invincible and inactive behind a spawn effect until that effect ends. DifficultyIncrease
 * shortens waits and the effect, raises caps and forces extra spawns per level. Enemies report
 * deaths back through OnEnemyDeath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    private static EnemyManager instance = null;
    public static EnemyManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        // The count arrays follow maxEnemyCountPerType's length, and a type with a cap of zero or
        // less is marked full from the start.
        enemyCountPerType = new int[maxEnemyCountPerType.Length];
        enemyCountFullPerType = new bool[maxEnemyCountPerType.Length];
        for (int i = 0; i < enemyCountFullPerType.Length; i++)
        {
            if (maxEnemyCountPerType[i] <= 0) { enemyCountFullPerType[i] = true; }
        }

        // Equal bounds make Random.Range in SpawnCycle return a fixed wait.
        if (spawnFrequencyNotRandom) { maximumTimeBetweenSpawns = minimalTimeBetweenSpawns; }

        int chanceThreshold = 0;
        for (int i = 0; i < enemyChancePerType.Length; i++)
        {
            chanceThreshold += enemyChancePerType[i];
        }
        // This is only logged. RandomEnemyTypeMaxIncrease reads the first two chances as
        // cumulative thresholds.
        if(chanceThreshold != 100)
        {
            Debug.LogError("Enemy Type Chances do not add up to 100%");
        }
    }

    [Header("Enemy Types")]
    [SerializeField]
    GameObject[] EnemyPrefabs;

    [Header("Enemy Dissolve Prefabs")]
    [SerializeField]
    public GameObject[] DissolvePrefabs;

    [Header("Enemy Types")]
    [SerializeField]
    public AudioClip spawn;
    [SerializeField]
    public AudioClip destroy;

    [Header("Spawn Settings")]
    [SerializeField]
    float minimalDistanceToPlayer = 5f;
    [SerializeField]
    float minimalDistanceToBorder = 0.6f;
    [SerializeField]
    float minimalTimeBetweenSpawns = 4f;
    [SerializeField]
    bool spawnFrequencyNotRandom = true;
    [SerializeField]
    float maximumTimeBetweenSpawns;
    [SerializeField]
    GameObject spawnAnimationPrefab;
    bool isSpawning = false;
    IEnumerator spawnCycle;
    [SerializeField]
    float spawnAnimationDuration = 2f;

    [SerializeField]
    int[] maxEnemyCountPerType = { 6, 3, 2 };
    [SerializeField]
    int[] enemyChancePerType = { 60, 30, 10 };
    int[] enemyCountPerType = new int[3];
    bool[] enemyCountFullPerType = new bool[3];

    [Header("Difficulty Settings")]
    [SerializeField]
    float difficultyChangeToSpawnFreq = 0.1f;
    [SerializeField]
    float difficultySpawnAnimationFactor = 0.9f;

    //Spawning
    public void StartSpawning()
    {
        isSpawning = true;

        // The enumerator is kept so StopSpawning can stop this exact coroutine.
        spawnCycle = SpawnCycle();
        StartCoroutine(spawnCycle);
    }

    public void StopSpawning()
    {
        if(isSpawning)
        {
            isSpawning = false;

            StopCoroutine(spawnCycle);
        }
        else
        {
            Debug.Log("Enemy Manager.StopSpawning() with already false isSpawning!");
        }
    }

    IEnumerator SpawnCycle()
    {
        while(isSpawning)
        {
            bool allowedToSpawn = false;
            // Spawns only if at least one type is under its cap. The wait still happens either
            // way, so a full field is rechecked each interval.
            for (int i = 0; i < enemyCountFullPerType.Length; i++)
            {
                if (!enemyCountFullPerType[i]) { allowedToSpawn = true; break; }
            }
            if (allowedToSpawn)
            {
                SpawnEnemy(DetermineSpawnedEnemyType());
            }

            yield return new WaitForSeconds(Random.Range(minimalTimeBetweenSpawns, maximumTimeBetweenSpawns));
        }
    }

    int DetermineSpawnedEnemyType()
    {
        bool freeTypeFound = false;
        // Starts at a uniformly random type, ignoring the chances, and walks forward cyclically to
        // the first type under its cap. With counts {6,1,2} and caps {6,3,2}, a start at 0 moves
        // to 1 and returns it. If every type is checked and found full, it logs and returns 0.
        int randomTypeIndex = Random.Range(0, EnemyPrefabs.Length);
        int loopCounter = 0;

        while (!freeTypeFound)
        {
            if (enemyCountPerType[randomTypeIndex] < maxEnemyCountPerType[randomTypeIndex])
            {
                freeTypeFound = true;
            }
            else
            {
                loopCounter++;
                randomTypeIndex = (randomTypeIndex + 1) % enemyCountPerType.Length;
            }

            if (loopCounter >= enemyCountPerType.Length)
            {
                Debug.LogError("Spawning Error: Loop went over every enemy type");
                return 0;
            }
        }

        return randomTypeIndex;
    }

    void SpawnEnemy(int enemyTypeIndex)
    {
        Vector3 randomSpawnPosition = CalculateSpawnPosition();

        GameObject E = Instantiate(EnemyPrefabs[enemyTypeIndex],
            randomSpawnPosition, Quaternion.identity);
            // InitializeEnemy runs here, before the enemy's own Start, which Unity defers until
            // its first frame.
            E.GetComponent<Enemy>().SetInvincible(true);

            E.GetComponent<Enemy>().InitializeEnemy();
            StartCoroutine(SpawningAnimation(E));

        // The enemy is counted at once, so an enemy still under its spawn effect already fills a
        // slot. Forced spawns from SpecificDifficultyIncreases also go through here and can push
        // the count past the cap.
        enemyCountPerType[enemyTypeIndex]++;
        if (!enemyCountFullPerType[enemyTypeIndex] && enemyCountPerType[enemyTypeIndex] >= maxEnemyCountPerType[enemyTypeIndex])
        {
            enemyCountFullPerType[enemyTypeIndex] = true;
        }
    }

    IEnumerator SpawningAnimation(GameObject enemy)
    {
        Vector3 animationObjectLocation = new Vector3(enemy.transform.position.x, enemy.transform.position.y, 0.5f);
        GameObject spawnAnimation = Instantiate(spawnAnimationPrefab, animationObjectLocation, Quaternion.Euler(0f, -90f, 90f));
            spawnAnimation.GetComponent<SpawnAnimation>().StartAnimation(spawnAnimationDuration);

        // The enemy stays inactive and invincible for this whole span.
        yield return new WaitForSeconds(spawnAnimationDuration);

        Destroy(spawnAnimation);
        enemy.GetComponent<Enemy>().Activate();
        enemy.GetComponent<Enemy>().SetInvincible(false);
    }

    Vector3 CalculateSpawnPosition()
    {
        Vector3 spawnPosition = new Vector3(0, 0, 0);

        bool correctPositionFound = false;
        // Samples points uniformly over the play area until one is farther than
        // minimalDistanceToPlayer from the player and farther than minimalDistanceToBorder from
        // each edge. The loop has no limit, so these settings must leave some valid area.
        while (!correctPositionFound)
        {
            float spawnPositionX, spawnPositionY;
            spawnPositionX = Random.Range(0f, 1f) * GameManager.Instance.GetScreenWidth() + GameManager.Instance.GetPlayAreaLowX();
            spawnPositionY = Random.Range(0f, 1f) * GameManager.Instance.GetScreenHeight() + GameManager.Instance.GetPlayAreaLowY();
            spawnPosition = new Vector3(spawnPositionX, spawnPositionY, 0);

            float distanceToPlayer = (GameManager.Instance.GetPlayerPosition() - spawnPosition).magnitude;
            float distanceToBorderX = Mathf.Min(Mathf.Abs(GameManager.Instance.GetPlayAreaHighX() - spawnPosition.x), Mathf.Abs(GameManager.Instance.GetPlayAreaLowX() - spawnPosition.x));
            float distanceToBorderY = Mathf.Min(Mathf.Abs(GameManager.Instance.GetPlayAreaHighY() - spawnPosition.y), Mathf.Abs(GameManager.Instance.GetPlayAreaLowY() - spawnPosition.y));
            
            if(distanceToPlayer > minimalDistanceToPlayer && distanceToBorderX > minimalDistanceToBorder && distanceToBorderY > minimalDistanceToBorder)
            {
                correctPositionFound = true;
            }
        }

        return spawnPosition;
    }

    //Difficulty
    public void DifficultyIncrease(int newDC)
    {
        // Takes difficultyChangeToSpawnFreq off the minimal wait. Example: 4 s becomes 3.9 s.
        SetSpawnFrequencyRelative(true, -difficultyChangeToSpawnFreq);
        // Shrinks both the spawn effect and the invincible window: 2 s becomes 1.8 s, then 1.62 s.
        spawnAnimationDuration *= difficultySpawnAnimationFactor;

        SpecificDifficultyIncreases(newDC);
    }

    void SpecificDifficultyIncreases(int newDC)
    {
        // Levels without a case add nothing here. From level 6 on, every increase also raises one
        // random cap by one.
        switch (newDC)
        {
            case 1:
                SetMaxEnemyCountRelative(HOMING(), 2);
                break;
            case 2:
                SetMaxEnemyCountRelative(SHOOTING(), 1);
                break;
            case 3:
                // Forced spawns ignore the cap. With 6 asteroids at cap 6, three more give 9, and
                // raising the cap to 8 keeps the type full until the count falls below 8.
                SpawnEnemy(ASTERIOD());
                SpawnEnemy(ASTERIOD());
                SpawnEnemy(ASTERIOD());
                SetMaxEnemyCountRelative(ASTERIOD(), 2);
                break;
            case 4:
                SetMaxEnemyCountRelative(HOMING(), 2);
                break;
            case 5:
                SpawnEnemy(HOMING());
                SpawnEnemy(HOMING());
                SpawnEnemy(HOMING());
                SetMaxEnemyCountRelative(SHOOTING(), 1);
                break;
            case 6:
                SpawnEnemy(ASTERIOD());
                SpawnEnemy(ASTERIOD());
                SpawnEnemy(ASTERIOD());
                SpawnEnemy(ASTERIOD());
                SpawnEnemy(ASTERIOD());
                break;
            case 7:
                SetMaxEnemyCountRelative(HOMING(), 2);
                SpawnEnemy(SHOOTING());
                SpawnEnemy(SHOOTING());
                SpawnEnemy(SHOOTING());
                break;
            case 10:
                SetMaxEnemyCountRelative(SHOOTING(), 1);
                SpawnEnemy(SHOOTING());
                SpawnEnemy(SHOOTING());
                SpawnEnemy(SHOOTING());
                SpawnEnemy(SHOOTING());
                SpawnEnemy(SHOOTING());
                break;
            default:
                break;
        }

        if(newDC >= 6)
        {
            RandomEnemyTypeMaxIncrease();
        }
    }

    void RandomEnemyTypeMaxIncrease()
    {
        int randomEnemyIndex = EnemyPrefabs.Length - 1;
        // The int overload excludes the upper bound, so this draws 1 to 99. With chances
        // {60,30,10}, 1 to 60 picks type 0, 61 to 90 picks type 1, and 91 to 99 picks the last
        // prefab's type.
        int randomNumber = Random.Range(1, 100);

        if(randomNumber <= enemyChancePerType[0])
        {
            randomEnemyIndex = 0;
        }
        else if(randomNumber <= enemyChancePerType[0] + enemyChancePerType[1])
        {
            randomEnemyIndex = 1;
        }

        SetMaxEnemyCountRelative(randomEnemyIndex, 1);
    }

    //Returns
    public void OnEnemyDeath(int diedEnemyType, int highscoreIncrease)
    {
        enemyCountPerType[diedEnemyType]--;
        // The full flag clears only once the count is below the cap, so after forced spawns a
        // death may leave it set.
        if (enemyCountFullPerType[diedEnemyType] && enemyCountPerType[diedEnemyType] < maxEnemyCountPerType[diedEnemyType])
        {
            enemyCountFullPerType[diedEnemyType] = false;
        }

        GameManager.Instance.IncreaseHighScore(highscoreIncrease);
    }

    public void SetMaxEnemyCountRelative(int enemyTypeIndex, int change)
    {
        maxEnemyCountPerType[enemyTypeIndex] += change;
        // The flag is recomputed both ways, so lowering a cap can mark a type full and raising it
        // can free one.
        enemyCountFullPerType[enemyTypeIndex] = enemyCountPerType[enemyTypeIndex] >= maxEnemyCountPerType[enemyTypeIndex];
    }

    public void SetSpawnFrequencyRelative(bool changedSpawnVarMin, float change)
    {
        // In random mode only the chosen bound moves. In fixed mode the maximum follows the
        // minimum, so the wait stays constant.
        if(!spawnFrequencyNotRandom)
        {
            if (changedSpawnVarMin)
            {
                minimalTimeBetweenSpawns += change;
            }
            else
            {
                maximumTimeBetweenSpawns += change;
            }
        }
        else
        {
            minimalTimeBetweenSpawns += change;
            maximumTimeBetweenSpawns = minimalTimeBetweenSpawns;
        }
        
    }

    public float GetSpawnDuration()
    {
        return spawnAnimationDuration;
    }

    /// <summary>
    /// These ids index every per-type array and prefab list.
    /// </summary>
    public int ASTERIOD()
    {
        return 0;
    }

    public int HOMING()
    {
        return 1;
    }

    public int SHOOTING()
    {
        return 2;
    }
}
