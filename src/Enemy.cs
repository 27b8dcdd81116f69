/*
 * Shared base for enemies. Start fills health, locks the body to the plane and plays the spawn
 * sound, while per-frame movement comes from the subclass's Action, which runs only after
 * Activate. Damage counts health down unless the enemy is invincible. Death reports the type and
 * score to EnemyManager, hides the enemy, plays the destroy sound and spawns a dissolve effect.
 * LateUpdate can wrap the enemy across the play area's edges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public abstract class Enemy : MonoBehaviour
{
    [SerializeField]
    protected int maxHealth;
    protected int currentHealth;
    protected int enemyTypeIndex;

    bool isActive = false;
    protected bool isFrozen = false;
    protected bool isInvincible = false;
    [SerializeField]
    protected bool screenWrapEnabled;
    [SerializeField]
    float screenWrapDistanceToBorder = 1f;
    [SerializeField]
    protected int highscoreWorth;
    AudioSource audioSource;
    Material material;


    protected void Start()
    {
        currentHealth = maxHealth;
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;

        material = GetComponent<MeshRenderer>().material;

        // Start also needs a MeshRenderer and an AudioSource on the object.
        audioSource = GetComponent<AudioSource>();
        audioSource.Stop();
        audioSource.clip = EnemyManager.Instance.spawn;
        audioSource.Play();
    }

    protected void Update()
    {
        // EnemyManager calls Activate when the spawn animation ends, so enemies stay still until
        // then.
        if(isActive)
        {
            Action();
        }
    }

    private void LateUpdate()
    {
        if(screenWrapEnabled)
        {
            if (transform.position.x > GameManager.Instance.GetPlayAreaHighX() + screenWrapDistanceToBorder)
            {
                // The enemy is placed on the opposite edge itself, inside the margin, so it does
                // not trip the other check next frame. With high X 10 and margin 1, x 11.1 jumps
                // to low X.
                transform.position = new Vector3(GameManager.Instance.GetPlayAreaLowX(), transform.position.y, transform.position.z);
            }
            else if (transform.position.x < GameManager.Instance.GetPlayAreaLowX() - screenWrapDistanceToBorder)
            {
                transform.position = new Vector3(GameManager.Instance.GetPlayAreaHighX(), transform.position.y, transform.position.z);
            }

            if (transform.position.y > GameManager.Instance.GetPlayAreaHighY() + screenWrapDistanceToBorder)
            {
                transform.position = new Vector3(transform.position.x, GameManager.Instance.GetPlayAreaLowY(), transform.position.z);
            }
            else if (transform.position.y < GameManager.Instance.GetPlayAreaLowY() - screenWrapDistanceToBorder)
            {
                transform.position = new Vector3(transform.position.x, GameManager.Instance.GetPlayAreaHighY(), transform.position.z);
            }
        }
        
    }

    public abstract void InitializeEnemy();

    public abstract void Action();

    void FreezeEnemyTemporary(float timeInSeconds)
    {
        // A freeze that is already running is not extended or stacked.
        if(!isFrozen)
        {
            StartCoroutine(FreezeEnemy(timeInSeconds));
        }
    }

    IEnumerator FreezeEnemy(float timeInSeconds)
    {
        isFrozen = true;
        yield return new WaitForSeconds(timeInSeconds);
        isFrozen = false;
    }

    public void DamageEnemy(int damage)
    {
        if(!isInvincible)
        {
            currentHealth -= damage;

            // Dies when health reaches zero. With maxHealth 3 and damage 1, it takes three hits.
            if (currentHealth <= 0)
            {
                EnemyDeath();
            }
        }   
    }

    void EnemyDeath()
    {
        // This is reported first, so the manager's per-type count and the score update even though
        // the object lingers for the sound.
        EnemyManager.Instance.OnEnemyDeath(enemyTypeIndex, highscoreWorth);

        //Play sound
        audioSource.Stop();
        audioSource.clip = EnemyManager.Instance.destroy;
        audioSource.Play();

        //Make enemy invisible
        gameObject.GetComponent<Renderer>().enabled = false;
        // Hiding the renderer and collider leaves the object alive just long enough for the
        // destroy clip to finish playing.
        gameObject.GetComponent<Collider>().enabled = false;
        Destroy(gameObject, audioSource.clip.length);

        //Dissolve Animation
        GameObject DissolveAnimation = Instantiate(EnemyManager.Instance.DissolvePrefabs[enemyTypeIndex], transform.position, transform.rotation);
        // Setting Animate starts the dissolve. DissolvePrefabs is indexed by type, so its order
        // must match the type indices.
        DissolveAnimation.GetComponent<DissolveManager>().Animate = true;
    }

    //Getter and Setter
    public int GetEnemyTypeIndex()
    {
        return enemyTypeIndex;
    }

    public void Activate()
    {
        // Repeat calls change nothing.
        if(!isActive)
        {
           isActive = true;
        }
    }

    public void SetInvincible(bool toStatus)
    {
        isInvincible = toStatus;
    }
}
