/*
 * An enemy that first travels in a random axis direction until it nears an edge, pauses, then
 * circles the play area from corner to corner, always turning toward the player. After an initial
 * wait it fires a projectile at the player, then fires again after each random cooldown, holding
 * fire while frozen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyShooting : Enemy
{
    [Header("Movement Settings")]
    private Vector3 moveDirection;
    [SerializeField]
    private float moveSpeed;
    [SerializeField]
    private float minimalDistanceToBorder;
    Vector3[] pivotPoints = new Vector3[4];
    int nextPivotPointIndex;
    [SerializeField]
    float borderToCirclingWait;
    enum movementState { TO_BORDER, WAITING, CIRCLING };
    movementState state;

    [Header("Shooting Settings")]
    [SerializeField]
    float shootingInitialWait;
    [SerializeField]
    float shootingMinWait;
    [SerializeField]
    float shootingMaxWait;
    [SerializeField]
    GameObject projectilePrefab;
    bool allowedToShoot;

    public override void InitializeEnemy()
    {
        enemyTypeIndex = EnemyManager.Instance.SHOOTING();

        CalculateToBorderDirection();

        StartCoroutine(ShootingInitialization());

        // Entries 0 to 3 are cycled as corners, and entry 4 is read as the point the corners are
        // pulled toward, so this array needs at least five entries.
        pivotPoints = GameManager.Instance.GetPlayCornerBorders();
    }

    public override void Action()
    {
        // There is no movement while waiting at the border or while frozen.
        if(!isFrozen && state != movementState.WAITING)
        {
            Move();
        }
    }

    void Move()
    {
        transform.position = transform.position + moveDirection * moveSpeed;
        transform.LookAt(GameManager.Instance.GetPlayerPosition());
        transform.Rotate(new Vector3(0f, 0f, 1f), 90f);

        float distanceToBorderX = Mathf.Min(Mathf.Abs(GameManager.Instance.GetPlayAreaHighX() - transform.position.x), Mathf.Abs(GameManager.Instance.GetPlayAreaLowX() - transform.position.x));
        float distanceToBorderY = Mathf.Min(Mathf.Abs(GameManager.Instance.GetPlayAreaHighY() - transform.position.y), Mathf.Abs(GameManager.Instance.GetPlayAreaLowY() - transform.position.y));

        if (state == movementState.TO_BORDER)
        {
            if (distanceToBorderX < minimalDistanceToBorder || distanceToBorderY < minimalDistanceToBorder)
            {
                // The coroutine runs to its first yield at once, so state is WAITING before this
                // frame ends. The direction toward corner 0 is set now and used once CIRCLING
                // begins.
                StartCoroutine(WaitingToCircle());
                UpdateCircleMoveDirection(0);
            }
        }

        if (state == movementState.CIRCLING)
        {
            if ((pivotPoints[nextPivotPointIndex] - transform.position).magnitude <= minimalDistanceToBorder)
            {
                // Near the current corner it targets the next one, wrapping from 3 back to 0.
                UpdateCircleMoveDirection((nextPivotPointIndex + 1) % 4);
            }
        }
    }

    void CalculateToBorderDirection()
    {
        Vector3[] possibleMoves = {
            Vector3.left,
            Vector3.right,
            Vector3.up,
            Vector3.down
        };

        int index = Random.Range(0, possibleMoves.Length);
        moveDirection = possibleMoves[index].normalized;

        state = movementState.TO_BORDER;
    }

    IEnumerator WaitingToCircle()
    {
        state = movementState.WAITING;
        yield return new WaitForSeconds(borderToCirclingWait);
        state = movementState.CIRCLING;
    }

    void UpdateCircleMoveDirection(int cornerIndex)
    {
        nextPivotPointIndex = cornerIndex;

        Vector3 differenceDir = pivotPoints[nextPivotPointIndex];
        // The target is the corner moved minimalDistanceToBorder toward pivotPoints[4], which
        // keeps the path off the edges. The direction is then fixed until the next corner switch.
        differenceDir += (pivotPoints[4] - differenceDir).normalized * minimalDistanceToBorder;
        moveDirection = differenceDir - transform.position;
        moveDirection = moveDirection.normalized;
    }


    //Shooting
    IEnumerator ShootingInitialization()
    {
        yield return new WaitForSeconds(shootingInitialWait);
        allowedToShoot = true;
        StartCoroutine(ShootingCycle());
    }

    IEnumerator ShootingCycle()
    {
        // Fires right after the initial wait, then after each random cooldown. It holds fire while
        // frozen and goes on once it thaws.
        while(true)
        {
            while(isFrozen)
            {
                yield return null;
            }
            allowedToShoot = false;
            Shoot();
            float cooldown = Random.Range(shootingMinWait, shootingMaxWait);

            yield return new WaitForSeconds(cooldown);

            allowedToShoot = true;
        }
    }

    void Shoot()
    {
        Vector3 playerDir = (GameManager.Instance.GetPlayerPosition() - transform.position);
        // Turns the projectile so its local up axis faces the player: a player straight above
        // gives atan2 90 degrees and a rotation of 0.
        GameObject projectile = Instantiate(projectilePrefab, transform.position, Quaternion.Euler(0f, 0f, Mathf.Atan2(playerDir.y, playerDir.x) * Mathf.Rad2Deg - 90));
        // Set right after Instantiate, before the projectile's Start, which reads moveDir for its
        // noise scroll.
        projectile.GetComponent<ProjectileEnemy>().SetMoveDir(playerDir.normalized);
    }

}
