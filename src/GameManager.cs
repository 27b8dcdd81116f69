/*
 * Holds the play area bounds and the score, and drives difficulty for the rest of the game. Awake
 * keeps the first instance as the static Instance and destroys the GameObject of any later one.
 * Start tells EnemyManager to begin spawning and starts a coroutine that, after each interval,
 * raises the level, passes it to EnemyManager and starts the background pulse. Other scripts read
 * the bounds, score and player position through the getters and add points through
 * IncreaseHighScore.
 */
using System.Collections;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    private static GameManager instance = null;
    public static GameManager Instance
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
            // A later copy removes its whole GameObject, with every other component on it, so
            // Instance keeps pointing at the first.
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    [Header("Play Area")]
    [SerializeField]
    float playAreaLowX = -10f;
    [SerializeField]
    float playAreaHighX = 10f;
    [SerializeField]
    float playAreaLowY = -10f;
    [SerializeField]
    float playAreaHighY = 10f;

    [Header("Difficulty Settings")]
    [SerializeField]
    float difficultyIncreaseInterval = 15f;
    [SerializeField]
    DifficultyIncreaseAnimation difficultyIncreaseAnimation;
    int difficultyLevel = 0;

    int highScore = 0;

    void Start()
    {
        EnemyManager.Instance.StartSpawning();

        StartCoroutine(DifficultyCycle());
    }

    IEnumerator DifficultyCycle()
    {
        // Raises the level by one every difficultyIncreaseInterval seconds of play.
        while (true)
        {
            yield return new WaitForSeconds(difficultyIncreaseInterval);
            difficultyLevel++;
            // With the default 15 s interval the level reaches 6 at about 90 s of play.
            // difficultyIncreaseAnimation must be assigned, as Example does through Scene.Set,
            // before the first interval ends.
            EnemyManager.Instance.DifficultyIncrease(difficultyLevel);
            difficultyIncreaseAnimation.StartAnimation();
        }
    }

    public void IncreaseHighScore(int increase)
    {
        highScore += increase;
    }

    //Getter and Setter
    public int GetHighScore()
    {
        return highScore;
    }

    public Vector3 GetPlayerPosition()
    {
        // Looks the player up by tag on every call rather than keeping a reference.
        return GameObject.FindGameObjectWithTag("Player").transform.position;
    }

    public float GetPlayAreaLowX()
    {
        return playAreaLowX;
    }

    public float GetPlayAreaHighX()
    {
        return playAreaHighX;
    }

    public float GetPlayAreaLowY()
    {
        return playAreaLowY;
    }

    public float GetPlayAreaHighY()
    {
        return playAreaHighY;
    }

    public float GetScreenWidth()
    {
        // With the default bounds both width and height come to 20.
        return playAreaHighX - playAreaLowX;
    }

    public float GetScreenHeight()
    {
        return playAreaHighY - playAreaLowY;
    }

    /// <summary>
    /// Indices 0-3 are the corners in order round the border, so circling them never crosses the
    /// middle. Index 4 is the centre.
    /// </summary>
    public Vector3[] GetPlayCornerBorders()
    {
        // With the default bounds this gives (-10,-10), (10,-10), (10,10), (-10,10) and the centre
        // (0,0), all at z 0.
        return new Vector3[] {
            new Vector3(playAreaLowX, playAreaLowY, 0f),
            new Vector3(playAreaHighX, playAreaLowY, 0f),
            new Vector3(playAreaHighX, playAreaHighY, 0f),
            new Vector3(playAreaLowX, playAreaHighY, 0f),
            new Vector3((playAreaLowX + playAreaHighX) / 2f, (playAreaLowY + playAreaHighY) / 2f, 0f)
        };
    }
}
